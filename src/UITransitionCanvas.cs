/*
 * Drives the full-screen curtain transition. TransitionFadeIn and TransitionFadeOut events are
 * queued as close or open requests, and Update runs them one at a time: each request plays the
 * Spine curtain animations, waits for the left curtain's animation queue to empty, then runs its
 * callback. While the curtains are closing or closed, rotating loading text is shown. A panic
 * button appears if the screen stays faded in for too long, and pressing it routes back to the
 * main menu. The canvas also keeps itself on a high sorting layer and order above the other UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class SyncTransitionParam
{
    public bool start;

    public SyncTransitionParam(bool inStart)
    {
        start = inStart;
    }
}

public class TransitionParam
{
    public float duration;
    public Action action;
    public bool useDelay;

    public TransitionParam(float inDuration, Action inAction, bool inUseDelay = false)
    {
        duration = inDuration;
        action = inAction;
        useDelay = inUseDelay;
    }
}

public class UITransitionCanvas : SceneSingletonBase<UITransitionCanvas>
{

    /// <summary>
    /// One queued curtain change: the target state, an optional callback, and a flag set from the
    /// left curtain's animation events.
    /// </summary>
    private class TransitionRequest
    {
        public CurtainsState requested;
        public Action action;
        public bool animationFinished;

        public void AnimationEvent(object sender, AnimationControllerEvent e)
        {
            // QueueEmpty from the left curtain's controller marks the animation as done; the right
            // curtain is assumed to finish at the same time.
            if (e.type == AnimationEventType.QueueEmpty)
            {
                animationFinished = true;
            }
        }
    }

    public enum FadeType
    {
        FadeIn = 0,
        FadeOut = 1,

    }

    private enum CurtainsState
    {
        Opened = 0,
        Closed = 1,
        Opening = 2,
        Closing = 3,
    }

    public Canvas myCanvas;
    public CanvasGroup transitionCanvasGroup;

    public GameObject curtainLeft;
    public GameObject curtainRight;

    [Space]
    public SpineAnimationListTransitionCanvas left;
    [Space]
    public SpineAnimationListTransitionCanvas right;

    public GameObject textHolder;

    [Space]    
    public TextMeshProUGUI fluffText;
    public TextMeshProUGUI waitingForNetworkText;
    public TextMeshProUGUI loadingText;

    public string loadingTextText;

    public string syncLoadingTextText;

    public string loginLoadingTextText;

    bool useSyncFluff;

    bool useLoginFluff;

    public CanvasGroup panicButtonCanvasGroup;
    public float panicButtonShowTime = 3f;

    private CurtainsState currentState;

    Queue<TransitionRequest> requests = new Queue<TransitionRequest>();

    [Space]
    public string overrideLayer = "UIUltimate";
    public int overrideSorting = 1000;

    /// <summary>
    /// Static switch shared by all instances; when false, the panic button never appears, even
    /// after the timeout.
    /// </summary>
    public static bool panicButtonEnabled = true; 

    private void Start()
    {
        DisablePanicButton();

        transitionCanvasGroup.blocksRaycasts = false;
        myCanvas.enabled = false;

        currentState = CurtainsState.Opened;

        waitingForNetworkText.gameObject.SetActive(false);

        loadingText.text = loadingTextText;
        // Starts the word index at a random position so the first text differs between runs.
        lastFluffword = UnityEngine.Random.Range(0, fluffList.Count);
        SetRandomText();

        //adjusting scale for smaller screens
        float defaultResolutionHeight = myCanvas.GetComponent<CanvasScaler>().referenceResolution.y;
        float currentHeight = myCanvas.GetComponent<RectTransform>().rect.height;
        // For example, a reference height of 1080 and an actual height of 720 give 0.667, so the
        // curtains are squashed vertically to fit.
        float percentage = currentHeight / defaultResolutionHeight;

        Vector3 scale = curtainLeft.transform.localScale;
        scale.y *= percentage;
        curtainLeft.transform.localScale = scale;

        scale = curtainRight.transform.localScale;
        scale.y *= percentage;
        curtainRight.transform.localScale = scale;
    }

    private void OnEnable()
    {
        if (!Application.isPlaying) { return; }

        UIRoot.AddUIListener(UIEvents);
    }

    private void OnDisable()
    {
        if (!Application.isPlaying) { return; }

        UIRoot.RemoveUIListener(UIEvents);
    }

    void DisablePanicButton()
    {
        panicButtonCanvasGroup.alpha = 0f;
        panicButtonCanvasGroup.blocksRaycasts = false;
        panicButtonCanvasGroup.interactable = false;
    }

    void EnablePanicButton()
    {
        panicButtonCanvasGroup.alpha = 1f;
        panicButtonCanvasGroup.blocksRaycasts = true;
        panicButtonCanvasGroup.interactable = true;
    }

    void UIEvents(object sender, UIEvent e)
    {
        if(e.eventType == UIEvent.Type.TransitionFadeIn)
        {
            DisablePanicButton();
            // Starts the panic timer, which Update compares against panicButtonShowTime.
            panicButtonPotentialStartTime = Time.unscaledTime;

            stopFluff = false;

            // Any running fluff coroutine is replaced, so repeated fade-ins never run two text
            // loops.
            if (fluffCoroutine != null) StopCoroutine(fluffCoroutine);

            fluffCoroutine = StartCoroutine(FluffUpdate());

            SetupRequest(true, e.param);
        }
        else if (e.eventType == UIEvent.Type.TransitionFadeOut)
        {
            DisablePanicButton();

            SetupRequest(false, e.param);

            // -1 is the "no timer" sentinel that Update checks.
            panicButtonPotentialStartTime = -1f;
        }
        else if(e.eventType == UIEvent.Type.WaitingForNetwork)
        {
        }
        else if(e.eventType == UIEvent.Type.SetCanvasModeOverlay
            || e.eventType == UIEvent.Type.SetCanvasModeScreenSpace
            || e.eventType == UIEvent.Type.RefreshCanvasSorting)
        {//canvas order fix

            if (e.eventType == UIEvent.Type.SetCanvasModeOverlay)
            {
                myCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            }
            else if (e.eventType == UIEvent.Type.SetCanvasModeScreenSpace)
            {
                myCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            }

            // The order flips between overrideSorting and one above it, such as 1000 → 1001 →
            // 1000, so each of these events changes the value.
            if (myCanvas.sortingOrder == overrideSorting)
            {
                myCanvas.sortingOrder = overrideSorting + 1;
            }
            else
            {
                myCanvas.sortingOrder = overrideSorting;
            }

            myCanvas.sortingLayerName = overrideLayer;
        }
    }

    private void Update()
    {
        if (panicButtonPotentialStartTime != -1f)
        {
            if (panicButtonEnabled)
            {
                if (Time.unscaledTime - panicButtonPotentialStartTime >= panicButtonShowTime)
                {
                    EnablePanicButton();
                    panicButtonPotentialStartTime = -1f;
                }
            }
        }

        // parsingRequest makes requests run strictly one after another in queue order.
        if(!parsingRequest && requests.Count > 0)
        {
            TransitionRequest next = requests.Dequeue();
            parsingRequest = true;
            StartCoroutine(ParseRequest(next));
        }

        if (myCanvas.worldCamera == null)
        {
            myCanvas.worldCamera = Camera.main;

            // Outside the main menu, a newly found camera triggers an overlay-mode event, which
            // both UIRoot and this canvas handle.
            if (!LevelLifecycleManager.IsThisMainMenu())
            {
                SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeOverlay));
            }
        }

        if(myCanvas.sortingLayerName != overrideLayer)
        {
            myCanvas.sortingLayerName = overrideLayer;
        }
    }

    IEnumerator ParseRequest(TransitionRequest req)
    {
        // If the curtains are already in the requested state, the callback runs at once with no
        // animation.
        if (req.requested == currentState)
        {
            if(req.action != null) req.action();
            parsingRequest = false;
            yield break;
        }

        left.animationController.AddEventListener(req.AnimationEvent);
        
        if (req.requested == CurtainsState.Closed)
        {
            // The canvas is enabled and raycasts are blocked before closing starts, so input
            // behind the curtains is stopped throughout the animation.
            myCanvas.enabled = true;
            transitionCanvasGroup.blocksRaycasts = true;

            currentState = CurtainsState.Closing;
            left.PlayAnim(SpineAnimationListTransitionCanvas.Transitions.Close);
            right.PlayAnim(SpineAnimationListTransitionCanvas.Transitions.Close);
        }
        else
        {
            // The loading text is hidden before the curtains open, so it does not appear over the
            // scene.
            textHolder.SetActive(false);
            currentState = CurtainsState.Opening;
            left.PlayAnim(SpineAnimationListTransitionCanvas.Transitions.Open);
            right.PlayAnim(SpineAnimationListTransitionCanvas.Transitions.Open);
        }

        yield return new WaitUntil(() => req.animationFinished);
        // The listener is removed so this request's flag stops receiving later animation events.
        left.animationController.RemoveEventListener(req.AnimationEvent);

        if (req.requested == CurtainsState.Closed)
        {
            textHolder.SetActive(true);
            currentState = CurtainsState.Closed;
        }
        else
        {
            // The canvas is disabled only after opening finishes, so the curtains stay visible
            // until the end.
            transitionCanvasGroup.blocksRaycasts = false;
            myCanvas.enabled = false;
            currentState = CurtainsState.Opened;
        }

        if (req.action != null) req.action();
        parsingRequest = false;
    }

    void SetupRequest(bool closeCurtains, object param)
    {
        Action callback = null;
        if (param is TransitionParam)
        {
            TransitionParam transitionParam = (TransitionParam)param;
            callback = transitionParam.action;
        }

        var req = new TransitionRequest();
        req.action = callback;
        // The callback comes only from a TransitionParam payload; any other payload gives a
        // request with no callback.
        req.requested = closeCurtains ? CurtainsState.Closed : CurtainsState.Opened;

        requests.Enqueue(req);
    }

    public void PanicButtonPressed()
    {
        Debug.LogWarning("Panic button pressed!!!!!");
        stopFluff = true;
        SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
        // A close request is queued so the screen stays covered while the main menu route loads.
        SetupRequest(true, null);
    }

    void SetRandomText()
    {
        if(useSyncFluff || useLoginFluff)
        {
            if(useSyncFluff)
            {
                // Range's upper bound is exclusive, so the step is 1 to Count-2 and, with three or
                // more entries, the same word never repeats. For example, with Count 5 and index 3
                // the next index is 4, 0 or 1.
                lastFluffword += UnityEngine.Random.Range(1, fluffSyncList.Count - 1);
                lastFluffword %= fluffSyncList.Count;

                fluffText.text = fluffSyncList[lastFluffword];
            }
            if (useLoginFluff)
            {
                lastFluffword += UnityEngine.Random.Range(1, fluffLoginList.Count - 1);
                lastFluffword %= fluffLoginList.Count;

                fluffText.text = fluffLoginList[lastFluffword];
            }
        }
        else
        {
            // Prefix and suffix use separate indices, and each advances by the same no-repeat
            // step.
            lastFluffword += UnityEngine.Random.Range(1, fluffList.Count - 1);
            lastFluffword %= fluffList.Count;
            string txt = fluffList[lastFluffword];

            lastFluffword2 += UnityEngine.Random.Range(1, fluffListSuffix.Count - 1);
            lastFluffword2 %= fluffListSuffix.Count;
            string txt2 = fluffListSuffix[lastFluffword2];

            fluffText.text = txt + " " + txt2;
        }
    }

    public static IEnumerator WaitForFadeIn(Action action = null, float timeToFade = -1f, FadeType fade = FadeType.FadeIn)
    {
        bool transitionFinished = false;

        var t = UIEvent.Type.TransitionFadeIn;
        if(fade == FadeType.FadeOut) { t = UIEvent.Type.TransitionFadeOut; }
        
        // The transition's callback only sets a local flag; the caller's action runs after the
        // wait, inside this coroutine.
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(t, new TransitionParam(timeToFade, () => transitionFinished = true, true)));

        yield return new WaitUntil(() => transitionFinished);

        if (action != null) { action(); }
    }

    public static void WaitForFadeInAutonomous(Action action = null, float timeToFade = -1f, FadeType fade = FadeType.FadeIn)
    {
        // Runs on the transition canvas instance, so callers without their own MonoBehaviour can
        // use it.
        UITransitionCanvas.Instance.StartCoroutine(WaitForFadeIn(action, timeToFade, fade));
    }



    private Coroutine fluffCoroutine;
    private float panicButtonPotentialStartTime = -1f;

    bool parsingRequest = false;

    /// <summary>
    /// Starts true so no text loop runs before the first fade-in; the panic button also sets it to
    /// end the loop.
    /// </summary>
    bool stopFluff = true;

    [Space(5)]
    public float fluffUpdateTime = 0.5f;
    public List<string> fluffList = new List<string>();
    public List<string> fluffListSuffix = new List<string>();

    public List<string> fluffSyncList = new List<string>();
    public List<string> fluffLoginList = new List<string>();

    int lastFluffword;
    int lastFluffword2;

    IEnumerator FluffUpdate()
    {
        // stopFluff is checked once per cycle, so the loop ends at most one fluffUpdateTime after
        // it is set.
        while (!stopFluff)
        {
            SetRandomText();
            yield return new WaitForSecondsRealtime(fluffUpdateTime);
        }
        yield break;
    }
}
