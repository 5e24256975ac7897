/*
 * Holds one press: on StartBuffer it stores the pointer's world position on the z=0 plane and the
 * start time. CheckBuffer drops the press once timeLimit passes unless canDoCircus is set.
 * ReleaseInput only marks a release while pressed, so PressedAndReleasedInTime needs both.
 * StopAndDisableFor also makes StartBuffer ignore presses for the given period.
 */
using UnityEngine;

public class InputBuffer  {
    public Vector3 worldPosition;
    public float startTime;
    public bool inputReleased;

    public float timeLimit;

    public bool isPressed;

    public bool canDoCircus;
    public bool didDrawToucher;

    float disableStartTime;
    float disablePeriod;

    public InputBuffer (float inTimeLimit = 0.6f) {
        timeLimit = inTimeLimit;
    }

    public void StartBuffer (bool inCanDoCircus = false) {
        // Before any disable both fields are zero, so a press at time 0 itself is ignored.
        if (Time.time - disableStartTime <= disablePeriod)
            return;
        
        worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        worldPosition.z = 0;
        startTime = Time.time;
        canDoCircus = inCanDoCircus;
        didDrawToucher = false;
        isPressed = true;
        inputReleased = false;
    }

     

    public void CheckBuffer () {
        if (!isPressed)
            return;
        if (Time.time - startTime >= timeLimit && !canDoCircus) {
            isPressed = false;
            return;
        }
    }

    public void StopBuffer () {
        inputReleased = false;
        isPressed = false;
    }

    public bool PressedAndReleasedInTime () {
        if (isPressed && inputReleased) {
            return true;
        }
        return false;
    }

    public void ReleaseInput () {
        if (!isPressed) {
            return;
        }
        inputReleased = true;
    }

    public void StopAndDisableFor (float time) {
        StopBuffer();
        disableStartTime = Time.time;
        disablePeriod = time;
    }
}
