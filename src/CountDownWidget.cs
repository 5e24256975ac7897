/*
 * Shows an intro countdown overlay driven by level events. A CountdownWidgetStart event carrying
 * CountDownWidgetParams runs a coroutine that fades the panel in, shows each text line for its
 * realtime duration, optionally shows the GO panel and then announces LevelReadyToStart. GameStart
 * or ReplayStart fades and shrinks it out, and LevelUnpaused hides it at once. HideInstant is the
 * shared reset: it kills the named hide tweens, stops coroutines and zeroes alpha and scale.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// Settings carried in a CountdownWidgetStart event's obj. The texts are the lines shown in order,
/// each with its own duration.
/// </summary>
public class CountDownWidgetParams
{
    public List<LineHolder> texts;
    public bool showGo; 
    public bool showRetriesInsteadOfGo;
    public int currentTry = 1;
    public int maxRetries = 5;
    public bool sendLevelRdyToStart = true;

    public CountDownWidgetParams(List<LineHolder> inTexts, bool inShowGo = true, bool inSendLvlRdyToStart = true)
    {
        texts = inTexts;
        showGo = inShowGo;
        sendLevelRdyToStart = inSendLvlRdyToStart;
    }
}

public class CountdownWidget : MonoBehaviour
{
	public TextMeshProUGUI timeText;
	public GameObject GOPanel;
	private CanvasGroup canvasGroup;
	private RectTransform rectTransform;

	[Space]
	public TweenParameters showAlpha;
	public TweenParameters showScale;

	[Space]
	public TweenParameters hideAlpha;
	public TweenParameters hideScale;

	/// <summary>
	/// Ids given to the hide tweens so that HideInstant can kill them by name.
	/// </summary>
	string fadeOutTween = "Fadeout"; 
	string hideTween = "HideTween";

	private void Awake()
	{
		// Raycasts are turned off so the overlay never catches input, and the widget starts hidden
		// at zero scale.
		canvasGroup = GetComponent<CanvasGroup>();
		rectTransform = GetComponent<RectTransform>();
		canvasGroup.blocksRaycasts = false;
		HideInstant();
	}

    private void OnEnable()
    {
		if (!Application.isPlaying)
			return;
		LevelManager.AddLevelEventListener(LevelEventRecieved);
		// If the level is already waiting to start when the widget is enabled, only the GO panel
		// is shown; otherwise everything is reset.
		if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null && SingletonBase<LoadManager>.Instance.currentSceneData.levelState == LevelState.ReadyToStart)
		{
			GOPanel.SetActive(true);
		}
		else
		{
			HideInstant();
		}
	}

	private void OnDisable()
	{
		LevelManager.RemoveLevelEventListener(LevelEventRecieved);
	}

	void LevelEventRecieved (System.Object sender, LevelEvent e)
	{
		if (e.type == LevelEvent.Type.GameStart || e.type == LevelEvent.Type.ReplayStart)
		{
			FadeOut();
		}
		else if (e.type == LevelEvent.Type.CountdownWidgetStart)
		{
			if (e.obj is CountDownWidgetParams)
			{
				CountDownToStart((CountDownWidgetParams)e.obj);
			}
		}
		else if (e.type == LevelEvent.Type.LevelUnpaused)
		{
			HideInstant();
		}
	}

	public void HideInstant()
	{
		DOTween.Kill(fadeOutTween);
		DOTween.Kill(hideTween);
		StopAllCoroutines();
		canvasGroup.alpha = 0;
		SetText(string.Empty);
		rectTransform.localScale = Vector2.zero;
		GOPanel.SetActive(false);
	}
			

	public void SetText(string value)
	{
		timeText.text = value;
	}

    private void SetGoText(string value)
    {
        TextMeshProUGUI t = GOPanel.GetComponentInChildren<TextMeshProUGUI>(true);
        if (t != null)
        {
			GOPanel.GetComponentInChildren<TextMeshProUGUI>(true).text = value;
		}
    }

	public void CountDownToStart(CountDownWidgetParams obj)
	{
		// Resetting first stops any earlier countdown or fade coroutine, so only one sequence
		// drives the widget.
		HideInstant();
        DOTween.Kill(fadeOutTween);
        DOTween.Kill(hideTween);
        StopAllCoroutines();
        StartCoroutine(_CountDownToStart(obj));
	}

    public IEnumerator _CountDownToStart(CountDownWidgetParams myParams)
    {

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
        // For levels whose settings set isForDummies, no countdown is shown and the level is told
        // right away that it is ready.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isForDummies)
        {
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelReadyToStart, null));
            yield break;
        }
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.IntroCountdownStart));

        SetText(string.Empty);
        GOPanel.SetActive(false);
        SetGoText("GO");
        if (myParams!=null)
        {
            rectTransform.DOScale(showScale.value, showScale.duration).SetEase(showScale.ease, showScale.overshoot).SetDelay(showScale.delay);
            // The scale tween runs alongside the fade, and only the fade is awaited before the
            // first line appears.
            yield return canvasGroup.DOFade(showAlpha.value, showAlpha.duration).SetEase(showAlpha.ease, showAlpha.overshoot).SetDelay(showAlpha.delay).WaitForCompletion();
            for (int i = 0; i < myParams.texts.Count; i++)
            {
                SetText(myParams.texts[i].line);
                // Realtime waits keep the pacing independent of Time.timeScale: three lines of 1
                // second each take about 3 seconds after the fade.
                yield return new WaitForSecondsRealtime(myParams.texts[i].duration);
            }

            if (myParams.showRetriesInsteadOfGo)
            {
                string retryText = "GO!";
                SetGoText(retryText);
                GOPanel.SetActive(true);
            }
            else if (myParams.showGo)
            {
                SetText(string.Empty);
                GOPanel.SetActive(true);
            }
        }

        if (myParams.sendLevelRdyToStart)
        {
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelReadyToStart));
        }
    }


	#region "FadeOut"

	public void FadeOut()
	{
		// Asks TimeManager to delete the time-scale value kept for this GameObject, then plays the
		// hide animation.
		SingletonBase<TimeManager>.Instance.DeleteMyTimeScaleValue(gameObject);
		StartCoroutine(FadeOutAndHide());
	}

	private IEnumerator FadeOutAndHide()
	{
		rectTransform.DOScale(hideScale.value, hideScale.duration).SetEase(hideScale.ease, hideScale.overshoot).SetDelay(hideScale.delay).SetId(hideTween);
		yield return canvasGroup.DOFade(hideAlpha.value, hideAlpha.duration).SetEase(hideAlpha.ease, hideAlpha.overshoot).SetId(fadeOutTween).WaitForCompletion();

		// Resets after the fade completes, so the next countdown starts from alpha 0 and zero
		// scale.
		HideInstant();
	}

    #endregion 



}
