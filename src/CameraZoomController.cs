/*
 * Zooms the ProCamera2D camera onto the nearest cinematic target on scroll up, a pinch in or a
 * StartZoom player event, and back out on scroll down, a pinch out or a left click. While zoomed,
 * it registers itself as size and position overrider, so the camera uses myCurrentZoom and
 * myCurrentPosition, which tweens or an eased loop update. StartZoom switches off speed-based
 * zoom, forward focus and soft boundaries and requests that controls be disabled. StopZoom
 * restores those saved states after removing the overriders, then requests that controls be
 * enabled. The inZoom, startZoomStarted and stopZoomStarted flags keep the two coroutines from
 * overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;

public class CameraZoomController : MonoBehaviour, ISizeOverrider, IPositionOverrider
{
    public GameObject overrideCameraTarget;
    /// <summary>
    /// A value of -1 means no override, and the zoom size comes from the closest cinematic target's
    /// Zoom instead.
    /// </summary>
    public float overrideOrtoSizeFactor = -1;

    private ProCamera2D pCam;
    private ProCamera2DCinematics cinematics;
    private ProCamera2DSpeedBasedZoom speedBased;
    private ProCamera2DForwardFocus forwardFocus;
    private ProCamera2DNumericBoundaries numBounds;
    private bool useNumericBounds;

    /// <summary>
    /// Cleared in OnDisable; while it is false, the overrider methods pass the camera's own values
    /// through and level events are ignored.
    /// </summary>
    private bool active = true;

    private int _sOOrder = 3000;
    public int SOOrder
    {
        get
        {
            return _sOOrder;
        }
        set
        {
            _sOOrder = value;
        }
    }

    private int _POOrder = 0;
    public int POOrder
    {
        get
        {
            return _POOrder;
        }
        set
        {
            _POOrder = value;
        }
    }

    /// <summary>
    /// In a replay this returns before any lookup; OnEnable and Update also return early then, so
    /// the zoom paths are not reached.
    /// </summary>
    void Start()
    {
        if (LevelLifecycleManager.IsReplay())
            return;

        pCam = ProCamera2D.Instance;
        if (pCam == null)
        {
            Debug.LogError("Procamera2D missing, disabling PlayerZoomController");
            return;
        }

        cinematics = pCam.GetComponent<ProCamera2DCinematics>();
        if (cinematics == null)
        {
            Debug.LogError("Procamera2DCinematics missing, disabling PlayerZoomController");
            return;
        }

        // These three extensions are optional, and each use below checks for null.
        speedBased = pCam.GetComponent<ProCamera2DSpeedBasedZoom>();
        forwardFocus = pCam.GetComponent<ProCamera2DForwardFocus>();
        numBounds = pCam.GetComponent<ProCamera2DNumericBoundaries>();
    }

    private class CameraRet
    {
        public GameObject target;
        public float orthoSize;
    }

    /// <summary>
    /// Picks the cinematic target nearest the player, skipping the player's own transform, and sets
    /// orthoSize to the starting camera size divided by that target's Zoom; for example, starting
    /// size 10 and Zoom 2 give 5.
    /// </summary>
    CameraRet GetClosestCinematicTarget()
    {
        CameraRet ret = new CameraRet();
        float baseCameraSize = pCam.GetComponent<CameraSizeAspectOverrider>().GetStartingCameraSize();

        // A target only qualifies within 9999 units; if none does, target falls back to the first
        // cinematic target and orthoSize stays 0.
        float shortestDistance = 9999.0f;
        Player currentPlayer = Player.GetPlayer();
        ret.target = cinematics.CinematicTargets[0].TargetTransform.gameObject;

        foreach (var target in cinematics.CinematicTargets)
        {
            if (target.TargetTransform == currentPlayer.transform)
                continue;

            float currentDistance = Vector3.Distance(currentPlayer.transform.position, target.TargetTransform.position);
            // With <=, a later target at an equal distance wins the tie.
            if (currentDistance <= shortestDistance)
            {
                shortestDistance = currentDistance;
                ret.target = target.TargetTransform.gameObject;

                ret.orthoSize = baseCameraSize / target.Zoom;
            }
        }

        return ret;
    }

    void OnEnable()
    {
        if (LevelLifecycleManager.IsReplay())
            return;

        active = true;
        if (!Application.isPlaying)
            return;

        // Listeners are added only in play mode and outside replays; OnDisable removes them.
        LevelManager.AddLevelEventListener(LevelEventRecieved);
        EventManager.AddPlayerEventListener(PlayerEventRecieved);
    }

    void OnDisable()
    {
        active = false;
        if (!Application.isPlaying)
            return;

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
        EventManager.RemovePlayerEventListener(PlayerEventRecieved);
    }

    /// <summary>
    /// If controls are re-enabled while zoomed, this immediately asks to disable them again, so
    /// they stay off until StopZoom sends its enable request.
    /// </summary>
    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        if (!active || LevelLifecycleManager.IsReplay())
            return;

        if (e.type == LevelEvent.Type.ControlsEnabled)
        {
            if (inZoom)
                LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.DisableControlsRequest));
        }
    }

    private void PlayerEventRecieved(object sender, PlayerEvent e)
    {
        if (e.type == PlayerEvent.Type.StartZoom)
        {
            StartCoroutine(StartZoom());
        }
    }

    bool inZoom = false;
	// Update is called once per frame
	void Update ()
    {
        if (LevelLifecycleManager.IsReplay())
            return;

        // Scroll up zooms in and scroll down zooms out; each coroutine exits at once when its
        // guard fails, so repeated scroll frames do not stack zooms.
        if (Input.mouseScrollDelta.y > 0)
        {
            StartCoroutine(StartZoom());
        }

        if (Input.mouseScrollDelta.y < 0)
        {
            StartCoroutine(StopZoom());
        }

        if (inZoom && Input.GetMouseButtonDown(0))
        {
            StartCoroutine(StopZoom());
        }

        CheckPinch();
    }

    /// <summary>
    /// A startingD of -1 marks that no two-finger gesture is being measured.
    /// </summary>
    int touch0ID = -1, touch1ID = -1;
    float fingerD = -1.0f;
    float startingD = -1.0f;
    float limit = 30.0f;
    /// <summary>
    /// Compares the current finger distance with the distance when two touches first appeared.
    /// Spreading past the limit zooms out, and pinching closer by the same amount zooms in. For
    /// example, on a 1000 px wide screen the limit is 150 px, so fingers moving from 300 to 460 px
    /// apart start StopZoom. After a trigger, startingD returns to -1, so the next frame takes a
    /// new baseline.
    /// </summary>
    void CheckPinch()
    {
        // Any touch count other than two ends the gesture and clears the baseline.
        if (Input.touchCount != 2)
        {
            ResetTouches();
            return;
        }

        Touch touch0 = Input.GetTouch(0);
        Touch touch1 = Input.GetTouch(1);

        if (startingD == -1.0f)
        {
            touch0ID = touch0.fingerId;
            touch1ID = touch0.fingerId;
            startingD = fingerD = (touch0.position - touch1.position).magnitude;
        }

        fingerD = (touch0.position - touch1.position).magnitude;

        if (fingerD - startingD > GetPercentLimit())
        {
            StartCoroutine(StopZoom());
            startingD = fingerD = -1.0f;
            return;
        }

        if ((fingerD - startingD) < -GetPercentLimit())
        {
            StartCoroutine(StartZoom());
            startingD = fingerD = -1.0f;
            return;
        }
    }

    void ResetTouches()
    {
        touch0ID = -1;
        touch1ID = -1;
        fingerD = -1.0f;
        startingD = -1.0f;
    }

    /// <summary>
    /// The threshold is an absolute pixel distance equal to 15% of the screen width.
    /// </summary>
    float GetPercentLimit()
    {
        float width = Screen.width * 0.15f;
        return width;
    }

    public float zoomDuration = 1.0f;
    Vector3 oldPosition = Vector3.zero;
    float oldSize;
    float myCurrentZoom;
    Vector3 myCurrentPosition = Vector3.zero;
    bool oldUseSoftBounds;

    /// <summary>
    /// Each flag is set while its coroutine is running, and neither coroutine starts while either
    /// flag is set.
    /// </summary>
    bool startZoomStarted, stopZoomStarted;

    /// <summary>
    /// Enabled states of the camera extensions, saved by StartZoom and restored by StopZoom.
    /// </summary>
    bool forwardFocusEnabled;
    bool speedBasedEnabled = true;
    bool numericSoftBoundariesEnabled;

    IEnumerator StartZoom()
    {
        // Nothing happens unless the camera is unzoomed, neither coroutine is running and the
        // level is in the Playing state.
        if (inZoom || startZoomStarted || stopZoomStarted || SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Playing)
            yield break;

        Player plyr = Player.GetPlayer();
        // Zoom is only allowed while the player is standing idle.
        if (plyr != null && plyr.state != PLAYERSTATE.IDLE)
            yield break;

        // inZoom is set before the tweens begin, so the overriders take effect at once and further
        // StartZoom calls are refused.
        inZoom = true;
        startZoomStarted = true;

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.DisableControlsRequest));

        // The override values are seeded below from the camera's current view, so the first
        // overridden frame does not jump.
        pCam.AddSizeOverrider(this);
        pCam.AddPositionOverrider(this);

        if (speedBased != null)
        {
            speedBasedEnabled = speedBased.enabled;
            speedBased.enabled  = false;
        }

        if (forwardFocus != null)
        {
            forwardFocusEnabled = forwardFocus.enabled;
            forwardFocus.enabled = false;
        }

        if (numBounds != null)
        {
            numericSoftBoundariesEnabled = numBounds.UseSoftBoundaries;
            numBounds.UseSoftBoundaries = false;
        }

        // Half the visible world height is the current orthographic size.
        oldSize = myCurrentZoom = pCam.ScreenSizeInWorldCoordinates.y / 2.0f;
        oldPosition = myCurrentPosition = pCam.transform.position;

        CameraRet camRet = GetClosestCinematicTarget();
        if (overrideCameraTarget != null)
            camRet.target = overrideCameraTarget;

        // The factor replaces the target's Zoom as the divisor; for example, factor 2 with
        // starting size 10 gives 5.
        if (overrideOrtoSizeFactor != -1)
        {
            camRet.orthoSize = pCam.GetComponent<CameraSizeAspectOverrider>().GetStartingCameraSize() / overrideOrtoSizeFactor;
        }

        // The position tween runs alongside the size tween with the same duration and ease, but
        // only the size tween is awaited; both run on fixed update with independent update set to
        // true.
        DG.Tweening.DOTween.To(() => myCurrentPosition, x => myCurrentPosition = x, camRet.target.transform.position, zoomDuration)
            .SetUpdate(UpdateType.Fixed, true).SetEase(Ease.InOutSine);

        yield return DG.Tweening.DOTween.To(() => myCurrentZoom, x => myCurrentZoom = x, 
            camRet.orthoSize, zoomDuration).SetUpdate(UpdateType.Fixed, true).SetEase(Ease.InOutSine).WaitForCompletion();

        // Cleared only after the size tween completes, so StopZoom cannot begin partway through a
        // zoom-in.
        startZoomStarted = false;
    }

    void LimitToNumericBoundaries(ref float horizontalPos, ref float verticalPos)
    {
        if (numBounds == null || !numBounds.UseNumericBoundaries)
            return;

        bool cantMoveHorizontally = false;
        bool cantMoveVertically = false;

        // Check if it's not possible to move the camera on the horizontal axis
        if (numBounds.UseLeftBoundary && numBounds.UseRightBoundary)
        {
            var horizontalSize = numBounds.RightBoundary - numBounds.LeftBoundary;
            if (pCam.ScreenSizeInWorldCoordinates.x >= horizontalSize)
                cantMoveHorizontally = true;
        }

        // Check if it's not possible to move the camera on the vertical axis
        if (numBounds.UseTopBoundary && numBounds.UseBottomBoundary)
        {
            var verticalSize = numBounds.TopBoundary - numBounds.BottomBoundary;
            if (pCam.ScreenSizeInWorldCoordinates.y >= verticalSize)
                cantMoveVertically = true;
        }

        if (!cantMoveHorizontally)
        {
            if (numBounds.UseLeftBoundary && horizontalPos - (pCam.ScreenSizeInWorldCoordinates.x / 2f) < numBounds.LeftBoundary)
                horizontalPos = numBounds.LeftBoundary + pCam.ScreenSizeInWorldCoordinates.x / 2f;
            else if (numBounds.UseRightBoundary && horizontalPos + pCam.ScreenSizeInWorldCoordinates.x / 2f > numBounds.RightBoundary)
                horizontalPos = numBounds.RightBoundary - pCam.ScreenSizeInWorldCoordinates.x / 2f;
        }

        if (!cantMoveVertically)
        {
            if (numBounds.UseBottomBoundary && verticalPos - (pCam.ScreenSizeInWorldCoordinates.y / 2f) < numBounds.BottomBoundary)
                verticalPos = numBounds.BottomBoundary + pCam.ScreenSizeInWorldCoordinates.y / 2f;
            else if (numBounds.UseTopBoundary && verticalPos + pCam.ScreenSizeInWorldCoordinates.y / 2f > numBounds.TopBoundary)
                verticalPos = numBounds.TopBoundary - pCam.ScreenSizeInWorldCoordinates.y / 2f;
        }
    }


    /// <summary>
    /// Runs only while zoomed and when no zoom coroutine is active. It eases position from the
    /// camera's current spot to _originalPos and size back to the saved oldSize.
    /// </summary>
    IEnumerator StopZoom()
    {
        if (!inZoom || startZoomStarted || stopZoomStarted)
            yield break;

        stopZoomStarted = true;
        oldPosition = Player.GetPlayer().transform.position;

        // Override vars
        float initialPos = pCam.transform.position.x;
        float initialPosV = pCam.transform.position.y;

        float currentCameraSize = pCam.ScreenSizeInWorldCoordinates.y * 0.5f;

        float t = 0;
        // t grows by camera delta time over zoomDuration, so a zoomDuration of 1 with 0.02 s
        // frames takes about 50 frames; the end point _originalPos is reread every frame, so a
        // moving camera target is tracked.
        while (t <= 1.0f)
        {
            t += pCam.DeltaTime / zoomDuration;

            float newPos = 0.0f;
            float newPosV = 0.0f;
            newPos = Com.LuisPedroFonseca.ProCamera2D.Utils.EaseFromTo(initialPos, _originalPos.x, t, EaseType.EaseInOut);
            newPosV = Com.LuisPedroFonseca.ProCamera2D.Utils.EaseFromTo(initialPosV, _originalPos.y, t, EaseType.EaseInOut);

            myCurrentPosition = new Vector3(newPos, newPosV, 0);

            myCurrentZoom = Com.LuisPedroFonseca.ProCamera2D.Utils.EaseFromTo(currentCameraSize, oldSize, t, Com.LuisPedroFonseca.ProCamera2D.EaseType.EaseInOut);
            yield return null;
        }

        // Two frames pass between removing the overriders and re-enabling and resetting the
        // extensions.
        pCam.RemovePositionOverrider(this);
        pCam.RemoveSizeOverrider(this);

        yield return null;
        yield return null;

        if (speedBased != null)
        {
            speedBased.enabled = speedBasedEnabled;
            speedBased.OnReset();
        }

        if (forwardFocus != null)
        {
            forwardFocus.enabled = forwardFocusEnabled;
            forwardFocus.OnReset();
        }

        if (numBounds != null)
        {
            numBounds.UseSoftBoundaries = numericSoftBoundariesEnabled;
        }

        // The flags clear before the enable request, so the ControlsEnabled event that follows is
        // no longer countered by LevelEventRecieved.
        stopZoomStarted = false;
        inZoom = false;

        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.EnableControlsRequest));

        yield break;
    }

    #region ISizeOverrider implementation
    /// <summary>
    /// Returns the camera's own size unless the component is active and zoomed.
    /// </summary>
    public float OverrideSize(float deltaTime, float originalSize)
    {
        if (!active || !inZoom)
            return originalSize;

        return myCurrentZoom;
    }
    #endregion

    Vector3 _originalPos;
    #region IPositionOverrider implementation
    /// <summary>
    /// While zoomed, each call records the camera's position as it would be without this override;
    /// StopZoom eases toward that stored value.
    /// </summary>
    public Vector3 OverridePosition(float deltaTime, Vector3 originalPosition)
    {
        if (!active || !inZoom)
            return originalPosition;

        _originalPos = originalPosition;
        return myCurrentPosition;
    }
    #endregion
}
