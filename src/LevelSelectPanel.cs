/*
 * Runs a scrollable level-select screen that hides and shows its header as the list scrolls. Each
 * frame, Update reads the content's anchored Y, and CheckStop decides when scrolling has settled
 * and records that position. The header slides away once the content moves more than a few units
 * up from the settled point, and comes back when it moves down or reaches the top. Showing or
 * refocusing the panel refills the header texts, and the highscore rank arrives later through a
 * network callback. Only after InitialShow has run once do later PreShow calls also refresh the
 * list widget's scroll position and rankings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class LevelSelectPanel : UIPanelBase
{
    /// <summary>
    /// Scrolled list content; Update samples its anchoredPosition.y every frame to measure scroll
    /// movement.
    /// </summary>
    public RectTransform widgetContent;
    public RectTransform header;
    public LevelSelectListWidget levelSelectWidget;

    public GameObject recordingButton;
    /// <summary>
    /// Guards the tweens so each hide or show starts only when the state actually changes.
    /// </summary>
    private bool isHeaderHidden = false;

    private Vector2 lastPosition = Vector2.zero;
    private Vector2 currentPosition = Vector2.zero;
    private float delta = 0f;
    /// <summary>
    /// Per-frame Y movement of at most 3 units counts as "still" for CheckStop.
    /// </summary>
    private float deltaOffset = 3f;

    /// <summary>
    /// Distance from the settled position that toggles the header: settled at 200, it hides once y
    /// passes 210, and once hidden it shows when y drops below 190.
    /// </summary>
    private float offsetToHide = 10f;

    private bool isStopped;
    private float positionWhenStopped;
    private float timeWhenStopped;
    private bool countingStop;
    /// <summary>
    /// Seconds the content must stay still before its Y is recorded as the settled position.
    /// </summary>
    public float timeToStop = 0.15f;
    public float rabbitMoveTime = 0.2f;
    public float headerHideDuration = 0.4f;
    /// <summary>
    /// Set by _InitialShow only after its first PreShow finishes, so that first pass skips the list
    /// refresh below.
    /// </summary>
    private bool initialShowPassed = false;

    public Text userName;
    public Text skinName;
    public Text diamondCount;
    public Text highscorePosition;
    public Text highscoreType;

    private SkinData skinData;

    public void OnCarrotClick()
    {
        Debug.Log("carrot click");
    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        UpdateHeaderData();
        SetSkin();
        recordingButton.SetActive(false);

        if (initialShowPassed)
        {
            StartCoroutine(MoveRabbit(true));
            
            levelSelectWidget.RefreshScrollPosition();
            levelSelectWidget.UpdateRankings();

            // The callback ignores both its error and its result.
            SingletonBase<RabbitNetworkManager>.Instance.SetUpFacebookFriends((err, result) =>
            {
            });
        }

        yield break;
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
    }

    bool CheckGenerations()
    {
        return false;
    }

    void UpdateHeaderData()
    {
        skinData = SingletonBase<GlobalSettings>.Instance.GetSkinDataFromSpineID(Data.GetSelectedSkinID());

        userName.text = SingletonBase<RabbitNetworkManager>.Instance.player.name;
        
        // The placeholder stays until the asynchronous highscore callback replaces it; the null
        // checks skip the write if the Text reference is gone by then.
        highscorePosition.text = "Calculating...";

        SingletonBase<RabbitNetworkManager>.Instance.GetUserHighscoresByReplayType(Data.replayType, (err, result) =>
        {
            if (string.IsNullOrEmpty(err))
            {
                if(highscorePosition != null)
                {
                    // The result is cast to a highscore row and its rank is prefixed with '#',
                    // e.g. rank 12 shows "#12".
                    highscorePosition.text = "#" + (result as NetworkHighscoreRow).rank.ToString();
                }
            }
            else
            {
                if(highscorePosition != null)
                {
                    highscorePosition.text = "Game offline";
                }

                Debug.Log(err);
            }
        });

        // Only the three known replay types set a label; any other value leaves the previous text.
        switch (Data.replayType)
        {
            case HighscoreType.friends:
                highscoreType.text = "FRIENDS HIGHSCORES";
                break;
            case HighscoreType.region:
                highscoreType.text = "REGION HIGHSCORES";
                break;
            case HighscoreType.world:
                highscoreType.text = "INTERGALACTIC HIGHSCORES";
                break;
            default:
                break;
        }
    }

    void Update()
    {
        currentPosition = widgetContent.anchoredPosition;
        // Positive when the content moved up since the last frame.
        delta = currentPosition.y - lastPosition.y;

        // Runs before the comparisons so positionWhenStopped is current for this frame.
        CheckStop();

        if (isHeaderHidden)
        {
            if(currentPosition.y - positionWhenStopped < -offsetToHide)
            {
                ShowHeader();
            }
        }
        else
        {
            if(currentPosition.y - positionWhenStopped > offsetToHide)
            {
                HideHeader();               
            }
        }

        // At or past the top of the list, the header is always brought back, whatever the settled
        // position.
        if(isHeaderHidden && currentPosition.y <= 0f)
        {
            ShowHeader();
        }

        // Saved after the checks so the next frame's delta covers exactly one frame of movement.
        lastPosition = currentPosition;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CanProcessEscape())
            {
                if (InputManager.uiInputDisabled)
                    return;

                var currentRouteCall = SingletonBase<Router>.Instance.GetCurrentRouteCall();
                if(currentRouteCall != null && currentRouteCall.routeData != null && currentRouteCall.routeData.route != null && currentRouteCall.routeData.route.id == "LEVEL_SELECT")
                {
                    // Input is disabled before the route starts, so repeated Escape presses are
                    // ignored until something re-enables it.
                    InputManager.uiInputDisabled = true;
                    SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
                }
            }
        }
    }

    /// <summary>
    /// A fast frame (|delta| &gt; 3) resets the timer and clears both flags. The first slow frame
    /// starts counting. After 0.15 s of only slow frames, the content is marked stopped and its Y
    /// is saved. Trace: the user flicks, then the content slows to 1 unit per frame at y=500; 0.15
    /// s later positionWhenStopped becomes 500 and stays there until the next fast frame.
    /// </summary>
    private void CheckStop()
    {
        if (Mathf.Abs(delta) <= deltaOffset && !countingStop && !isStopped)
        {
            timeWhenStopped = Time.time;
            countingStop = true;
        }

        if (Mathf.Abs(delta) > deltaOffset)
        {
            timeWhenStopped = Time.time;
            countingStop = false;
            isStopped = false;
        }

        if (!isStopped && Time.time - timeWhenStopped > timeToStop)
        {
            isStopped = true;
            positionWhenStopped = currentPosition.y;
        }
    }

    private void HideHeader()
    {
        if (!isHeaderHidden)
        {
            isHeaderHidden = true;
            // Moves the header up by its own height plus 50 units, past its resting place at 0.
            header.DOAnchorPosY(header.rect.height + 50f, headerHideDuration);
        }
    }

    public void ShowHeader(bool force = false)
    {
        if (isHeaderHidden)
        {
            isHeaderHidden = false;
            header.DOAnchorPosY(0f, headerHideDuration);
        }
    }

    private IEnumerator MoveRabbit(bool show)
    {
        yield break;
    }

    public override void OnGainFocus()
    {
        base.OnGainFocus();

        StartCoroutine(MoveRabbit(true));

        UpdateHeaderData();
        SetSkin();
    }

    void SetSkin()
    {
    }

    public void PlayVideo()
    {
        bool fullscreenShowed = Handheld.PlayFullScreenMovie("howtoplay.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        
        // UI input is re-enabled after the movie call returns.
        InputManager.uiInputDisabled = false;
    }

    public void LevelSelectButtonPressed(string route)
    {
        SingletonBase<Router>.Instance.StartRouteSync(route, PanelAnimationDirection.SlideLeft);
    }

    public void HighscorePressed()
    {
        if (RabbitNetwork.isOnline)
        {
            SingletonBase<Router>.Instance.StartRouteSync("HIGHSCORES", PanelAnimationDirection.SlideLeft);
        }
        else
        {
            // When offline, no route starts; input is re-enabled here so the screen still
            // responds.
            InputManager.uiInputDisabled = false;
        }

    }
    
    public void InitialShow()
    {
        StartCoroutine(_InitialShow());
    }

    /// <summary>
    /// The replay type is set before PreShow because UpdateHeaderData reads Data.replayType for the
    /// rank request and label.
    /// </summary>
    IEnumerator _InitialShow()
    {
        RouteParams ret = new RouteParams();
        Data.SetupReplayType();

        yield return PreShow(ret);

        initialShowPassed = true;
    }

    public void LevelListFilled()
    {
        // Sets a static flag on MainPanel once the level list has been filled.
        MainPanel.levelSelectFinished = true;
    }

    public override void PostHide(RouteParams returnValue, object param = null)
    {
        StartCoroutine(MoveRabbit(false));
    }

    public void GoToLevelInfo(object param)
	{
        SingletonBase<Router>.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, param);
    }

    /// <summary>
    /// Returns the rect's size with each nonzero component's sign, and leaves zero components at 0;
    /// e.g. vec (-3, 0) with a 100x50 rect gives (-100, 0).
    /// </summary>
    Vector2 GetSignedVectorWithRect(Vector2 vec, Rect rect)
    {
        Vector2 retVec = Vector2.zero;

        if (vec.x != 0f)
            retVec.x = Mathf.Sign(vec.x) * rect.width;

        if (vec.y != 0f)
            retVec.y = Mathf.Sign(vec.y) * rect.height;

        return retVec;
    }

    /// <summary>
    /// Turning the widget off and on again makes Unity run its disable and enable callbacks.
    /// </summary>
    public void RefreshLevelselectList()
    {
        levelSelectWidget.gameObject.SetActive(false);
        levelSelectWidget.gameObject.SetActive(true);
    }
}
