using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Main menu data structure
/// </summary>
public class MainMenuDataStructure : BaseDataStructure, IDataStructure<MainMenuDataStructure> {
	/// <summary>
	/// Holds no fields, so every copy is equivalent.
	/// </summary>
	public MainMenuDataStructure() {
	}

	/// <summary>
	/// Returns a new empty instance because there is no state to copy.
	/// </summary>
	public MainMenuDataStructure GetDataStructure() {
		MainMenuDataStructure data = new MainMenuDataStructure();

		return data;
	}
}

/// <summary>
/// Main menu data controller
/// </summary>
public class MainMenuDataController : BaseDataController<MainMenuDataStructure> {
	public MainMenuDataController() {}

	/// <summary>
	/// Adds nothing to the base initialisation.
	/// </summary>
	public override void Init() {
		base.Init();
	}
}
