/*
 * Scales a group of objects together. Awake records each object's starting localScale and, when
 * startScale0 is set, collapses it to zero. SetScale tweens each object with the given parameters,
 * and SetScaleToOriginal restores the recorded scales.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ScalerWidget : MonoBehaviour
{
	public bool startScale0 = true;

	[Space]
	public List<GameObject> scalerList = new List<GameObject>();

	private Dictionary<GameObject, Vector3> scalerOrigScale = new Dictionary<GameObject, Vector3>();

	private void Awake()
	{
		foreach (var scaler in scalerList)
		{
			scalerOrigScale[scaler] = scaler.transform.localScale;
			if (startScale0)
			{
				scaler.transform.localScale = Vector3.zero;
			}
		}
	}

	public void SetScaleToImmediate(Vector3 newScale)
	{
		foreach (var scaler in scalerList)
		{
			scaler.transform.localScale = newScale;
		}
	}

	public void SetScaleToOriginal()
	{
		foreach (var scaler in scalerList)
		{
			// Objects added to scalerList after Awake have no recorded scale and are skipped.
			if (scalerOrigScale.ContainsKey(scaler))
			{
				scaler.transform.localScale = scalerOrigScale[scaler];
			}
		}
	}

	public void SetScale(TweenParametersVector3 param)
	{
		foreach (var scaler in scalerList)
		{
			scaler.transform.DOScale(param);
		}
	}
}
