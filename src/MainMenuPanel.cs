/*
 * Main menu panel that parks itself off-screen on show, quits the app on Escape, and opens a debug
 * panel through a hidden tap sequence. PreShow disables UI input, moves the panel to hidePos and
 * resets the main camera position. DebugButtonPressed counts quick taps; reaching clicksNeeded
 * starts a wait that opens DEBUG_PANEL as a modal route only if no further tap cancelled it and UI
 * input is enabled.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuPanel : UIPanelBase {
    public GameObject shipNormal;
    public GameObject shipEmergency;
    public GameObject carrotWiggle;
    public GameObject carrotShoot;
    public DOTweenAnimation carrotShootAnimation;

    private Vector2 hidePos = new Vector2(0.0f, 5000.0f);

    private float lastTapUTime;
    private float doubleTapTime = 0.4f;
    private int clicksNeeded = 4;
    private int numPressed = 0;
    private bool cancelCount = false;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null) {
        PreShowStaticStuff();

        InputManager.uiInputDisabled = true;
        (transform as RectTransform).anchoredPosition = hidePos;


        Debug.LogError("3");
        Camera.main.GetComponent<Camera>().transform.position = new Vector3(0.0f, 0.0f, -10.0f);
        Debug.LogError("3A");

        yield break;
    }

    /// <summary>
    /// Returns the rect's size signed by each nonzero component: (-3, 0) with an 800×600 rect gives
    /// (-800, 0).
    /// </summary>
    private Vector2 GetSignedVectorWithRect(Vector2 vec, Rect rect) {
        Vector2 returnValue = Vector2.zero;

        if (vec.x != 0.0f) {
            returnValue.x = Mathf.Sign(vec.x) * rect.width;
        }

        if (vec.y != 0.0f) {
            returnValue.y = Mathf.Sign(vec.y) * rect.height;
        }

        return returnValue;
    }

    public void AnimationStarted() {
        InputManager.uiInputDisabled = true;
    }

    public void AnimationFinished() {
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape()) {
            // Escape is ignored while UI input is disabled.
            if (InputManager.uiInputDisabled) {
                return;
            }

            Debug.LogError("Quitting");
            Application.Quit();
        }
    }

    public void DebugButtonPressed() {
        // A tap after a gap longer than doubleTapTime resets the count to 0, so five taps each
        // within 0.4 s reach 4 and a sixth quick tap sets cancelCount.
        if (Time.unscaledTime - lastTapUTime <= doubleTapTime) {
            numPressed++;
        }
        else {
            numPressed = 0;
        }

        if (numPressed == clicksNeeded) {
            StartCoroutine(WaitFor1MoreClick());
            cancelCount = false;
        }
        else if (numPressed > clicksNeeded) {
            cancelCount = true;
        }

        lastTapUTime = Time.unscaledTime;
    }

    private IEnumerator WaitFor1MoreClick() {
        // Waits one tap window so a further quick tap can cancel before the debug panel opens.
        yield return new WaitForSecondsRealtime(doubleTapTime);

        if (cancelCount || InputManager.uiInputDisabled) {
            cancelCount = false;
            yield break;
        }

        SingletonBase<Router>.Instance.StartRouteModal("DEBUG_PANEL", null, null);
    }
}
