/*
 * Spawns a copy of the UIWidget prefab under this object and links the copy back to itself, so the
 * widget can report presses through OnAction. By default this happens at Start. Subclasses
 * override Start, Instantiate or OnAction to change the timing, pass setup data or route actions.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class InstantiableUIWidgetInstantiator : MonoBehaviour {
	public GameObject UIWidget;
	[HideInInspector]
	public GameObject myWidget;

	protected virtual void Start()
	{
		Instantiate ();
	}

	protected virtual void Instantiate() {
		myWidget = Instantiate (UIWidget, transform);

		// The prefab must carry a component that implements IInstantiableUIWidget; otherwise
		// GetComponent returns null and the next call throws.
		IInstantiableUIWidget instantiableWidget = myWidget.GetComponent<IInstantiableUIWidget>();
		instantiableWidget.SetInstantiator (this);
	}

	public virtual void OnAction(string button) {
		Debug.Log ("Widget button clicked: " + button);
	}

	/// <summary>
	/// TESTING TO SEE HOW THIS UI WIWGET INSTANTIATOR STUFF WORKS!!!!!!!!!
	/// </summary>
	public void DebugInstant() {
		DebugRemove();
		Instantiate ();
		myWidget.hideFlags = HideFlags.HideAndDontSave;
	}

	public void DebugRemove() {
		RabbitUtils.DeleteAllChildren (this.gameObject);
	}

	/// <summary>
	/// Removes Existing and Instantiates new UIWIdget
	/// </summary>
	public void ReInstantiate()
	{
		// Old children are removed first, so only the new copy remains.
		RabbitUtils.DeleteAllChildren (this.gameObject);
		Instantiate ();
	}
}
