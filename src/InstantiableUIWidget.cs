/*
 * A base widget component that keeps a reference to the instantiator that spawned it, so
 * subclasses can send actions back.
 */
using UnityEngine;

public class InstantiableUIWidget : UnityEngine.MonoBehaviour, IInstantiableUIWidget {
	[HideInInspector]
	public InstantiableUIWidgetInstantiator instantiator;

	public virtual void SetInstantiator(InstantiableUIWidgetInstantiator inst, object param = null)
	{
		instantiator = inst;
	}
}
