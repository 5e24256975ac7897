/*
 * Shows an arena results screen between attempts: it compares the player's last and best runs with
 * the top overall, country and friend runs, then restarts the arena level once the player
 * continues. PreShow resets the content position, fills the five time entries, fades in the
 * continue button and subscribes OnLevelLoaded to level events. OnContinue runs from the button or
 * from Escape. It disables UI input, requests the end camera, slides the content away and fades
 * the button out. When the level later reports LevelEndCameraFinished, the handler restarts the
 * current level in arena mode; a LevelFailed event instead unsubscribes the handler.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ArenaBetweenPanel : UIPanelBase
{

    public ArenaTimeEntry myBestRun;
    public ArenaTimeEntry myLastRun;

    public  ArenaTimeEntry bestRun;
    public  ArenaTimeEntry bestCountryRun;
    public  ArenaTimeEntry bestFriendRun;

    public GameObject continueButton;

    public Image background;

    public float fadeToBlackTime = 0.2f;
    public float backgroundAlphaOnShow = 0.2f;
    public float buttonShowTime = 0.25f;
    public float buttonHideTime = 0.1f;

    public GameObject content;

    /// <summary>
    /// Static, so every instance shares it; OnContinue sets it back to true.
    /// </summary>
    public static bool allowIntro = true;
    
    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        
        RectTransform rt = (RectTransform)content.transform;
        // HideContent moves the content up by a full canvas height, so it must return to zero here
        // or a reopened panel would start off screen.
        rt.anchoredPosition = Vector2.zero;

        background.SetAlpha(backgroundAlphaOnShow);
        
        InputManager.uiInputDisabled = true;


        continueButton.GetComponent<CanvasGroup>().alpha = 0;

        var myLastRunInfo = ArenaPlayerNameAndTime.SetNameAndTime(AppStateManager.Instance.GetCurrentArena().arena.lastArenaPlay);
        var myBestRunInfo = ArenaPlayerNameAndTime.SetNameAndTime(AppStateManager.Instance.GetCurrentArena().arena.bestArenaPlay);
        
        var bestRunInfo = ArenaPlayerNameAndTime.SetNameAndTime(AppStateManager.Instance.GetCurrentArena().arena.bestRankPlay);
        var bestCountryInfo = ArenaPlayerNameAndTime.SetNameAndTime(AppStateManager.Instance.GetCurrentArena().arena.bestCountryRankPlay);
        var bestFriendInfo = ArenaPlayerNameAndTime.SetNameAndTime(AppStateManager.Instance.GetCurrentArena().arena.bestFriendRankPlay);
        
        // The player's own runs are measured against the overall best time, while the three
        // leaderboard entries below are measured against the player's best time.
        myLastRun.SetTimes(myLastRunInfo.time, bestRunInfo.time);
        myBestRun.SetTimes(myBestRunInfo.time, bestRunInfo.time);

        bestRun.SetTimesWithPlayer(bestRunInfo.time, myBestRunInfo.time, bestRunInfo.name);
        bestCountryRun.SetTimesWithPlayer(bestCountryInfo.time, myBestRunInfo.time, bestCountryInfo.name);
        bestFriendRun.SetTimesWithPlayer(bestFriendInfo.time, myBestRunInfo.time, bestFriendInfo.name);
            
        StartCoroutine(ShowButton());
        
        
        // The handler stays registered across events and is removed only when a LevelFailed event
        // arrives.
        LevelManager.AddLevelEventListener(OnLevelLoaded);

        yield break;
    }

    private void OnLevelLoaded(object o, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.LevelFailed)
        {
            LevelManager.RemoveLevelEventListener(OnLevelLoaded);
            return;
        }

        // This pairs with the LevelEndCameraRequest that OnContinue sends, so continuing ends in a
        // fresh arena attempt without a reload prompt.
        if (e.type == LevelEvent.Type.LevelEndCameraFinished)
        {
            LoadManager.Instance.RestartCurrentLevel(PlayMode.Arena, false);
        }
    }
    
    

    public void OnContinue()
    {
        InputManager.uiInputDisabled = true;

        // fadeToBlackTime travels with the request as its parameter.
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.LevelEndCameraRequest, fadeToBlackTime));
        // The content slide and the button fade run as separate coroutines, so they play at the
        // same time.
        StartCoroutine(this.HideContent());
        StartCoroutine(this.HideButton());
        MultipleObjectsOnSingleton<SoundManager, MusicManager>.Instance.StartMusicSwitch(false);
        allowIntro = true;
    }

    private IEnumerator HideContent()
    {
        RectTransform rt = (RectTransform)content.transform;
        rt.anchoredPosition = Vector2.zero;

        // The target y equals the canvas height, so a 1920-high canvas moves the content from
        // (0,0) to (0,1920), fully above the view.
        var endPos = new Vector2(0, UIRoot.Instance.GetCanvasHeight());

        yield return rt.DOAnchorPos(endPos, 0.3f).SetEase(Ease.OutQuad, 1.05f).WaitForCompletion();
    }

    private IEnumerator ShowButton()
    {
        // Alpha is forced to 0 first so the fade always starts from fully transparent, even if an
        // earlier fade was interrupted.
        continueButton.GetComponent<CanvasGroup>().alpha = 0;
        yield return continueButton.GetComponent<CanvasGroup>().DOFade(1, buttonShowTime).SetEase(Ease.InOutQuad).WaitForCompletion();
    }

    private IEnumerator HideButton()
    {
        yield return continueButton.GetComponent<CanvasGroup>().DOFade(0, buttonHideTime).SetEase(Ease.InOutQuad).WaitForCompletion();
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            OnContinue();
        }
    }
	
}
