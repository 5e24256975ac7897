////edit of Unity's default EventSystem
using UnityEngine.SceneManagement;

using UnityEngine.EventSystems;

public class InputManager : EventSystem {

	/// <summary>
	/// Static, so it is shared by every instance; each assignment logs a warning with the current
	/// frame number.
	/// </summary>
	static bool _uiInputDisabled = false;
	public static bool uiInputDisabled{
		get{
			return _uiInputDisabled;
		}
		set{
			_uiInputDisabled = value;
			if(_uiInputDisabled){
				UnityEngine.Debug.LogWarning("turning OFF UI input frame:"+UnityEngine.Time.frameCount);
			}else{
				UnityEngine.Debug.LogWarning("turning on UI input frame:"+UnityEngine.Time.frameCount);
			}
		}
	}
	static bool _playerInputDisabled = false;
	public static bool playerInputDisabled{
		get{
			return _playerInputDisabled;
		}
		set{
			_playerInputDisabled = value;
		}
	}
	public static bool escapeDisabled = false;

	/// <summary>
	/// While UI input is disabled, the base EventSystem update is skipped, so that frame's UI input
	/// is not processed.
	/// </summary>
	protected override void Update(){
		if(uiInputDisabled){
			return;
		}
		base.Update();
	}
}
