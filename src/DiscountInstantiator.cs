/*
 * Spawns the discount widget only when StartInstantiation supplies a percentage, then hands that
 * number to the widget as text.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class DiscountInstantiator : InstantiableUIWidgetInstantiator
{
	private DiscountInstantiableParam param;

	/// <summary>
	/// Left empty so nothing spawns before a discount value exists.
	/// </summary>
	protected override void Start()
	{
	}

	public void StartInstantiation(int discountText)
	{
		param = new DiscountInstantiableParam () {
			text = discountText.ToString(),
		};
		Instantiate ();
	}

	protected override void Instantiate ()
	{
		// Later calls reuse the same widget and only refresh its text.
		if (myWidget == null) {
			myWidget = Instantiate (UIWidget, transform);
		}

		IInstantiableUIWidget instantiableWidget = myWidget.GetComponent<IInstantiableUIWidget>();
		instantiableWidget.SetInstantiator(this, param);
	}

	public override void OnAction (string button)
	{
		
	}
}
