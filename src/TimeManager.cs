/*
 * Decides Time.timeScale among requesters: each GameObject registers a value with a priority, and
 * every change rescans the list so the highest priority wins, or 1 when the list is empty.
 * SlowDownTime and SpeedUpTime use this manager's own entry at priority 50 and keep the physics
 * step proportional to the scale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>Manages game time, temporary time events</summary>
public class TimeManager : SingletonBase<TimeManager> {
    
    private Coroutine speedUp;

    private const int POWER_UP_PRIORITY = 50;

    private class TimeScalePriority {
        public GameObject source;
        public float value;
        public int priority;
    }

    private List<TimeScalePriority> timeScalePriorityList = new List<TimeScalePriority>();

    public void SetMyTimeScale(GameObject source, float value, int priority) {

        TimeScalePriority timeScalePriority = timeScalePriorityList.FirstOrDefault(x => x.source == source);
        if (timeScalePriority == null) timeScalePriority = new TimeScalePriority();
        timeScalePriority.source = source;
        timeScalePriority.value = value;
        timeScalePriority.priority = priority;
        timeScalePriorityList.Add(timeScalePriority);

        ResolveTimeScale();
    }

    /// <summary>
    /// Each entry whose priority is at least the best so far takes over, so ties go to the later
    /// entry and negative priorities never win. Example: (0.5, 50) followed by (0.2, 50) gives 0.2.
    /// </summary>
    private float ResolveTimeScale() {
        var highestPriority = 0;
        Time.timeScale = 1.0f;
        GameObject source = null;
        foreach (var x in timeScalePriorityList) {
            if (x.priority >= highestPriority) {
                highestPriority = x.priority;
                Time.timeScale = x.value;
                source = x.source;
            }
            
        }
        return Time.timeScale;
    }

    public float GetMyTimeScaleValue(GameObject source) {

        var timeScalePriority = timeScalePriorityList.FirstOrDefault(x => x.source == source);

        if (timeScalePriority == null) return 1;

        return timeScalePriority.value;
    }

    public void DeleteMyTimeScaleValue(GameObject source) {
        // Iterates over a copy so entries can be removed mid-loop, and all entries of the source
        // are removed.
        foreach (var x in new List<TimeScalePriority>(timeScalePriorityList)) {
            if (x.source == source) {
                timeScalePriorityList.Remove(x);
            }
        }

        ResolveTimeScale();
    }

    public void ClearTimeScaleList() {
        timeScalePriorityList.Clear();
        ResolveTimeScale();
    }

    Tween timescaleTween = null;

    float originalFixedUpdate = .01f;
    public void SlowDownTime(float endValue, float duration) {
        // A running speed-up is stopped and its tween killed first, so it cannot overwrite the new
        // slow-down.
        if (speedUp != null) {
            StopCoroutine(speedUp);
            speedUp = null;
        }
        if (timescaleTween != null) timescaleTween.Kill();
        SetMyTimeScale(gameObject, endValue, POWER_UP_PRIORITY);
        // The physics step follows the resolved scale, not endValue: at a scale of 0.25 it becomes
        // 0.0025 s.
        Time.fixedDeltaTime = originalFixedUpdate * Time.timeScale;
    }

    public void SpeedUpTime(float duration) {
        speedUp = StartCoroutine(_SpeedUp(duration));
    }

    IEnumerator _SpeedUp(float duration) {
        var startTimeScale = GetMyTimeScaleValue(gameObject);
        var endTimeScale = 1f;
        var value = startTimeScale;
        // A zero start is lifted to 0.01, so fixedDeltaTime never becomes zero.
        if(value == 0f) value = .01f;
        // Each tween step updates this manager's entry and the physics step; the tween ignores
        // timeScale, so it runs in real time while time is slowed.
        timescaleTween = DOTween.To(() => value, x => { SetMyTimeScale(gameObject, x, POWER_UP_PRIORITY); value = x;Time.fixedDeltaTime = originalFixedUpdate * value; }, endTimeScale, duration)
            .SetUpdate(UpdateType.Normal, true).Pause();
        yield return timescaleTween.Play().WaitForCompletion();
        timescaleTween = null;
        // After the tween completes, removing the entry lets other priorities decide the scale
        // again.
        DeleteMyTimeScaleValue(gameObject);
        Time.fixedDeltaTime = originalFixedUpdate;
        speedUp = null;
    }
}
