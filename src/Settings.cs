/// <summary>
/// Holds the sound-effect and music switches. SettingsDataController loads them from Data at Init.
/// On each change it wraps the write in OnBeforeUpdate and OnDataUpdate and mirrors the new value
/// to Data.
/// </summary>
[System.Serializable]
public class SettingsDataStructure : BaseDataStructure, IDataStructure<SettingsDataStructure> {
	public bool fx;
	public bool music;

	public SettingsDataStructure() {
		// Defaults
		fx = true;
		music = true;
	}

	/// <summary>
	/// Returns a new instance, so changing the result does not touch this one.
	/// </summary>
	public SettingsDataStructure GetDataStructure() {
		return new SettingsDataStructure() {
			fx = fx,
			music = music
		};
	}
}

public class SettingsDataController : BaseDataController<SettingsDataStructure> {
	public SettingsDataController() {}

	public override void Init() {
		base.Init();

		// The values go through the setters, so Init fires both update callbacks for each switch
		// and writes the loaded values back to Data.
		fxEnabled = Data.GetSoundsOnOff();
		musicEnabled = Data.GetMusicOnOff();
	}

	public bool fxEnabled {
		get {
			return dataStructure.fx;
		}
		set {
			OnBeforeUpdate();
			dataStructure.fx = value;
			Data.SetSoundsOnOff(dataStructure.fx);
			OnDataUpdate();
		}
	}

	public bool musicEnabled {
		get {
			return dataStructure.music;
		}
		set {
			OnBeforeUpdate();
			dataStructure.music = value;
			Data.SetMusicOnOff(dataStructure.music);
			OnDataUpdate();
		}
	}
}
