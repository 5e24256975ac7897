/*
 * Animates a number shown in a TextMeshProUGUI or a legacy Text on the same object. StartCounting
 * tweens currentValue to a target and rewrites the rounded value through format on every step,
 * while an optional punch scales jigglyRect. CycleNumbers instead flashes random numbers of a
 * given digit count until StopCycling sets the final value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// Text that counts up from a initial value to a target value with a optional tween punch. It's generic because it also needs to work with gems
/// </summary>
public class CountUpWidget : MonoBehaviour
{
	public RectTransform jigglyRect;
	private TextMeshProUGUI textTmp;
	private Text text;
	private float initialValue;
	private float currentValue;
	private float targetValue;

	/// <summary>
	/// The value is inserted as a string, so numeric specifiers such as 00 have no effect: 12.6
	/// shows as "13 gold".
	/// </summary>
	public string format = "{0:00} gold";
	public bool useTextMeshPro = true;

	[Space]
	public Vector3 jigglyScale_ = new Vector3(0.8f, 0.8f, 0.8f);
	public int jigglyVibrato = 10;
	public float jigglyElasticity = 0.5f;
	public Ease jigglyEase = Ease.OutCirc;
	public float jigglyOvershoot = 1.5f;
	private Vector3 jigglyOrig;

	[Space]
	public float jigglyRandomDuration = 0.2f;
	private bool cyclingNumbers;

	private void Awake()
	{
		textTmp = GetComponent<TextMeshProUGUI>();
		text = GetComponent<Text>();

		if(jigglyRect != null)
			jigglyOrig = jigglyRect.localScale;
	}

	public void SetInitialValue(float inInitialValue = 0)
	{
		// All three values are synced so that a later StartCounting starts from here.
		currentValue = targetValue = initialValue = inInitialValue;
		SetText(Mathf.RoundToInt(initialValue).ToString());
	}

	public Tweener StartCounting(float target, float duration, Ease ease = Ease.InOutCubic, float overshoot = 1f, float delay = 0f)
	{
		if(jigglyRect != null)
			jigglyRect.DOPunchScale(jigglyScale_, duration, jigglyVibrato, jigglyElasticity).SetEase(jigglyEase, overshoot);

		targetValue = target;
		// The getter reads currentValue, so a tween starts from wherever the last tween or
		// SetInitialValue left it. SetUpdate(true) lets the tween run while Time.timeScale is
		// zero.
		return DOTween.To(() => currentValue, x => SetCurrentValueAndText(x), target, duration).SetEase(ease, overshoot).SetUpdate(true);
	}

	public Tweener StartCounting(float target, TweenParameters tweenParameters)
	{
		// Unlike the other overload, this punch uses jigglyOvershoot rather than the tween's
		// overshoot.
		if(jigglyRect != null)
			jigglyRect.DOPunchScale(jigglyScale_, tweenParameters.duration, jigglyVibrato, jigglyElasticity).SetEase(jigglyEase, jigglyOvershoot);

		targetValue = target;
		return DOTween.To(() => currentValue, x => SetCurrentValueAndText(x), target, tweenParameters.duration).SetEase(tweenParameters.ease, tweenParameters.overshoot).SetUpdate(true).SetDelay(tweenParameters.delay);
	}

	private void SetText(string value)
	{
		if (useTextMeshPro)
		{
			if(textTmp != null)
				textTmp.text = string.Format(format, value);
		}
		else
		{
			if(text != null)
				text.text = string.Format(format, value);
		}
	}

	public void CycleNumbers(int digits)
	{
		// Guards against starting a second coroutine while one is already cycling.
		if (cyclingNumbers == true)
			return;
		
		cyclingNumbers = true; 
		StartCoroutine(CycleRandomNumbers(digits));
	}

	public void StopCycling(float value)
	{
		cyclingNumbers = false;
		SetCurrentValueAndText(value);
	}

	IEnumerator CycleRandomNumbers(int digits)
	{
		Tweener jigglyTweener = null;
		if (jigglyRect != null)
		{
			// The punch is kept alive and is restarted in the loop whenever it finishes, so it
			// repeats for as long as cycling lasts.
			jigglyTweener = jigglyRect.DOPunchScale(jigglyScale_, jigglyRandomDuration, jigglyVibrato, jigglyElasticity).SetAutoKill(false).SetRecyclable(true).SetEase(jigglyEase, jigglyOvershoot);
			jigglyTweener.Play();
		}
		
		while (cyclingNumbers)
		{
			if (jigglyTweener != null && !jigglyTweener.IsPlaying())
			{
				jigglyTweener.Restart();
				jigglyTweener.Play();
			}

			// For digits 3 the float range is 100 to 999, truncated to an int, so every number
			// shown has three digits.
			int random = (int)UnityEngine.Random.Range(Mathf.Pow(10, digits - 1), Mathf.Pow(10, digits) - 1);
			SetText(random.ToString());
			yield return null;
			// The two yields show a new number every second frame.
			yield return null;
		}
		yield break;
	}

	private void SetCurrentValueAndText(float value)
	{
		currentValue = value;
		SetText(Mathf.RoundToInt(value).ToString());
	}
}
