/*
 * A button widget that shows a label in rightAligned and reports each press to its instantiator as
 * the action "play".
 */
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class GloveTextButtonInstantiable : InstantiableUIWidget
{
	public Text rightAligned;

	public override void SetInstantiator(InstantiableUIWidgetInstantiator inst, object param = null)
	{
		instantiator = inst;

		// A non-string param, or no param at all, keeps the prefab's existing text.
		if (param is string) {
			this.rightAligned.text = (string)param;
		}
	}

	public void SetText(string txt) {
		this.rightAligned.text = txt;
	}

	public void OnPlay() {
		instantiator.OnAction ("play");
	}
}
