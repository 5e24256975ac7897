using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaPausePanel : UIPanelBase
{
    public ArenaTimeEntry myBestRun;
    public ArenaTimeEntry bestRun;
    public ArenaTimeEntry bestCountryRun;
    public ArenaTimeEntry bestFriendRun;
    public GameObject resetButton;
    public GameObject continueButton;
    public Image background;
    public GameObject content;

    public float fadeToBlackTime = .2f;

    public float backgroundAlphaOnShow = .2f;

    public float buttonShowTime = .25f;
    public float buttonHideTime = .1f;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        resetButton.GetComponent<CanvasGroup>().alpha = 0;
        continueButton.GetComponent<CanvasGroup>().alpha = 0;

        RectTransform rt = (RectTransform)content.transform;

        rt.anchoredPosition = Vector2.zero;

        ArenaPlayerNameAndTime mine = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestArenaPlay);

        ArenaPlayerNameAndTime globalBest = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestRankPlay);

        ArenaPlayerNameAndTime countryBest = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestCountryRankPlay);

        ArenaPlayerNameAndTime friendBest = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestFriendRankPlay);

        myBestRun.SetTimes(mine.time, globalBest.time);
        bestRun.SetTimesWithPlayer(globalBest.time, mine.time, globalBest.name);
        bestCountryRun.SetTimesWithPlayer(countryBest.time, mine.time, countryBest.name);
        bestFriendRun.SetTimesWithPlayer(friendBest.time, mine.time, friendBest.name);

        StartCoroutine(ShowButtons());
        yield break;
    }

    void OnEnable()
    {
        LevelManager.AddLevelEventListener(OnLevelLoaded);
    }

    void OnDisable()
    {
        LevelManager.RemoveLevelEventListener(OnLevelLoaded);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
#if UNITY_ANDROID && !UNITY_EDITOR
            && CanProcessEscape()
#endif
            )
        {
            if (InputManager.uiInputDisabled)
            {
                return;
            }

            InputManager.uiInputDisabled = true;

            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.FinishLevelRequest));

            SingletonBase<Router>.Instance.StartRoute("ARENA_MAIN");
        }
    }

    public void UnpauseLevelAndGoBackOneRoute()
    {
        var currentState = SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause;

        if (currentState != null)
        {
            if (currentState == LevelState.ReadyToStart)
            {
                LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.UnpauseRequest));
                SingletonBase<Router>.Instance.StartRoute("ARENA_PLAY_PANEL");
            }
            else
            {
                SingletonBase<Router>.Instance.StartRoute("ARENA_PLAY_PANEL", new CountDownWidgetParams(StoryText.GetEmptyList(), true));
            }
        }
        else
        {
            SingletonBase<Router>.Instance.StartRoute("ARENA_PLAY_PANEL", new CountDownWidgetParams(StoryText.GetEmptyList(), true));
        }
    }

    public void RestartLevel()
    {
        MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.SendArenaAnalytic(ArenaAnalyticType.Restart);
        SingletonBase<LoadManager>.Instance.RestartCurrentLevel(PlayMode.Arena);
    }

    public void RestartArenaLevel()
    {
        MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.SendArenaAnalytic(ArenaAnalyticType.Restart);
        MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.OnArenaRestart();
        SoundManager.Play(SoundEventType.Die);
        InputManager.uiInputDisabled = true;
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelEndCameraRequest, fadeToBlackTime));
        StartCoroutine(HideContent());
        StartCoroutine(HideButtons());
        SingletonBase<TimeManager>.Instance.ClearTimeScaleList();
        MultipleObjectsOnSingleton<SoundManager, MusicManager>.Instance.StartMusicSwitch(false);
    }

    public void DoArenaReplay()
    {
        SingletonBase<LoadManager>.Instance.WatchReplayOnCurrentLevel(PlayMode.ArenaReplay);
    }

    private void OnLevelLoaded(object o, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.LevelEndCameraFinished)
        {
            SingletonBase<LoadManager>.Instance.RestartCurrentLevel(PlayMode.Arena, false, false);
        }
    }

    IEnumerator HideContent()
    {
        Vector2 startPositionShow = new Vector2(0, 1000);
        Vector2 endPositionShow = new Vector2(0, 0);

        Vector2 startPositionHide = new Vector2(0, 0);
        Vector2 endPositionHide = new Vector2(0, 1000);

        var timeToHide = .4f;
        var easeHide = Ease.InBack;
        var easeOvershootHide = 1.05f;

        RectTransform rt = (RectTransform)content.transform;
        rt.anchoredPosition = startPositionHide;
        yield return rt.DOAnchorPos(endPositionHide, timeToHide).SetEase(easeHide, easeOvershootHide).WaitForCompletion();
    }

    private IEnumerator ShowButtons()
    {
        resetButton.GetComponent<CanvasGroup>().alpha = 0;
        continueButton.GetComponent<CanvasGroup>().alpha = 0;
        continueButton.GetComponent<CanvasGroup>().DOFade(1, buttonShowTime).SetEase(Ease.InOutQuad).WaitForCompletion();
        if (SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.retries > 0)
        {
            resetButton.SetActive(true);
            yield return resetButton.GetComponent<CanvasGroup>().DOFade(1, buttonShowTime).SetEase(Ease.InOutQuad).WaitForCompletion();
        }
        else
        {
            resetButton.SetActive(false);
        }
    }

    private IEnumerator HideButtons()
    {
        continueButton.GetComponent<CanvasGroup>().DOFade(0, buttonHideTime).SetEase(Ease.InOutQuad).WaitForCompletion();
        yield return resetButton.GetComponent<CanvasGroup>().DOFade(0, buttonHideTime).SetEase(Ease.InOutQuad).WaitForCompletion();
    }

    public void OnExit()
    {
        DialogParams p = new DialogParams();
        p.onOk = () =>
        {
            MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.SendArenaAnalytic(ArenaAnalyticType.Exit);
            SingletonBase<Router>.Instance.StartRoute("ARENA_MAIN");
        };

        SingletonBase<Router>.Instance.StartRouteModal("EXIT_LEVEL_DIALOG", p);
    }
}
