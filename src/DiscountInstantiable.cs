/*
 * Shows a discount label whose text comes from a DiscountInstantiableParam handed over by its
 * instantiator and formatted through discountFormat.
 */
using System;
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DiscountInstantiable : InstantiableUIWidget
{
	public TextMeshProUGUI text;

	public ColorSwitcher textColorSwitcher;

	[Space]
	public ColorSwitcher imageColorSwitcher;
	private DiscountInstantiableParam myParam;
	/// <summary>
	/// With param text "25", this gives "-25%".
	/// </summary>
	public string discountFormat = "-{0}%";


	public override void SetInstantiator(InstantiableUIWidgetInstantiator inst, object param = null)
	{
		instantiator = inst;
		// Any other param type, including null, leaves the label as it was.
		if (param is DiscountInstantiableParam) {
			myParam = (DiscountInstantiableParam)param;
			SetValues (myParam);
		}
		 
	}

	public void SetValues(DiscountInstantiableParam param) {
		text.text = String.Format(discountFormat, param.text);
	}
}
