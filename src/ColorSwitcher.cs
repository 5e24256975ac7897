/*
 * Tweens a UI Graphic on the same GameObject toward a palette color looked up from a RabbitColors
 * value, while SetAlpha changes opacity at once. Subclasses call SetColor from their panel event
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// Tweens the Graphic to new color
/// </summary>
public class ColorSwitcher : MonoBehaviour
{
	public bool ignoreOpacity;
	public TweenParameters colorBlends = new TweenParameters()
	{
		duration = 0.45f,
		overshoot = 0.5f,
		ease = Ease.OutCubic
	};
	
	public void SetColor(RabbitColors color)
	{
		SetColor(Colors.GetColor(color));
	}

	public void SetAlpha(float alpha)
	{
		Graphic g = GetComponent<Graphic>();
		g.color = new Color(g.color.r, g.color.g, g.color.b, alpha);
	}

	private void SetColor(Color color)
	{
		Graphic myGraphn = GetComponent<Graphic>();

		// When set, the target keeps the Graphic's current alpha, so only the RGB channels
		// animate.
		if (ignoreOpacity == true)
		{
			Color alphaIgnoreColor = color;
			alphaIgnoreColor.a = myGraphn.color.a;
			myGraphn.DOColor(alphaIgnoreColor, colorBlends.duration).SetEase(colorBlends.ease, colorBlends.overshoot);
		}
		else
		{
			myGraphn.DOColor(color, colorBlends.duration).SetEase(colorBlends.ease, colorBlends.overshoot);
		}
	}
}
