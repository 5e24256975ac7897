/*
 * Shows achievement popups one at a time. ShowAchievementCompleted events arriving through UIRoot
 * are queued, and Update starts the next one only when none is playing and the shared
 * ExperienceOverlay.showingOverlay flag is clear. Each popup is a coroutine: it sets up the
 * trophy, waits for an allowed route, slides the panel in, plays effects, waits, slides it out and
 * runs the caller's callback. Setting the shared flag while showing makes other overlays that
 * check it wait their turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;

/// <summary>
/// Event payload: the achievement to display and an optional callback run after the panel has slid
/// back out.
/// </summary>
public class AchievementOverlayParam
{
    public AchievementBase achievement;
    public Action onCompleted;
}

public class AchievementOverlay : MonoBehaviour
{
    public RectTransform myPanel;
    public TweenParameters panelShow;
    public TweenParameters panelHide;

    [Space]
    public SpineAnimationListTrophies trophyAnimation;

    public TextMeshProUGUI title;

    [Space]
    public bool playParticles;
    public ParticleSystem particlesFx;

    /// <summary>
    /// True from StartShowing until the popup coroutine finishes; this keeps one popup on screen at
    /// a time.
    /// </summary>
    bool showingAnimation;

    public float pauseAfterPanelShow = 2f;

    public SoundEventType sound = SoundEventType.None;

    Queue<AchievementOverlayParam> showingQueue = new Queue<AchievementOverlayParam>();

    private void OnEnable()
    {
        // Parks the panel at its hidden offset so a re-enabled overlay never starts half visible.
        myPanel.anchoredPosition = new Vector2(0, panelHide.value);

        UIRoot.AddUIListener(UIRecieved);
    }

    private void OnDisable()
    {
        UIRoot.RemoveUIListener(UIRecieved);
    }

    protected virtual void UIRecieved(object sender, UIEvent e)
    {
        if(e.eventType == UIEvent.Type.ShowAchievementCompleted)
        {
            if(e.param is AchievementOverlayParam)
            {
                Debug.LogWarning("====enqueuing achievement");

                // Only payloads of the right type are queued; other payloads for this event type
                // are dropped.
                showingQueue.Enqueue(e.param as AchievementOverlayParam);
            }
        }
    }

    private void Update()
    {
        if(showingQueue.Count > 0 && !showingAnimation && !ExperienceOverlay.showingOverlay)
        {
            StartShowing(showingQueue.Dequeue());
        }
    }

    void StartShowing(AchievementOverlayParam param)
    {
        // Claims the shared overlay slot before the coroutine starts, so a second Update cannot
        // start another overlay in the same frame.
        ExperienceOverlay.showingOverlay = true;

        showingAnimation = true;
        StartCoroutine(ShowAchievemnt(param));
    }

    IEnumerator WaitForValidPanel()
    {
        // Polls every frame until the Router has a current route whose id is in
        // ExperienceOverlay.allowedRouteIds; with no Router or no route it keeps waiting.
        yield return new WaitUntil(() =>
        {
            if(SingletonBase<Router>.Instance != null && SingletonBase<Router>.Instance.GetCurrentRouteCall() != null)
            {
                RouteCall peekRoute = SingletonBase<Router>.Instance.GetCurrentRouteCall();

                return ExperienceOverlay.allowedRouteIds.Contains(peekRoute.routeId);
            }

            return false;
        });
    }

    IEnumerator ShowAchievemnt(AchievementOverlayParam param)
    {
        //display achievemnt
        InitTrophy(param);

        yield return StartCoroutine(WaitForValidPanel());

        myPanel.anchoredPosition = new Vector2(0, panelHide.value);

        yield return myPanel.DOAnchorPosY(panelShow).WaitForCompletion();

        if (particlesFx != null && playParticles)
        {
            particlesFx.Play();
        }

        SoundManager.Play(sound);

        // Realtime wait, so the popup stays up for the full duration even when Time.timeScale is
        // zero.
        yield return new WaitForSecondsRealtime(pauseAfterPanelShow);

        yield return myPanel.DOAnchorPosY(panelHide).WaitForCompletion();
        //end animation

        if (param.onCompleted != null)
        {
            param.onCompleted();
        }

        // Both flags are cleared before the callback's effects are checked, which lets the next
        // queued popup start at once instead of on the next Update.
        showingAnimation = false;
        ExperienceOverlay.showingOverlay = false;

        if(showingQueue.Count > 0 && !showingAnimation && !ExperienceOverlay.showingOverlay)
        {
            StartShowing(showingQueue.Dequeue());
        }

        yield break;
    }

    public void InitTrophy(AchievementOverlayParam trophy)
    {
        // A null achievement leaves the previous title and animation in place, but the panel still
        // animates.
        if(trophy.achievement == null)
        {
            return;
        }

        title.text = trophy.achievement.GetTitle();

        // Rarities other than these three play no trophy animation.
        switch (trophy.achievement.GetRarity())
        {
            case AchievementRarity.Common:
                trophyAnimation.PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy.FinishedCommon);
                break;
            case AchievementRarity.Rare:
                trophyAnimation.PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy.FinishedRare);
                break;
            case AchievementRarity.Epic:
                trophyAnimation.PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy.FinishedEpic);
                break;
            default:
                break;
        }
    }
}
