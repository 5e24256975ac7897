using System;
using UnityEngine;

/// <summary>
/// Counts countFrom seconds down on unscaled time, shows them, runs the Init action when it reaches
/// zero and starts again.
/// </summary>
public class DownCounterWidget : MonoBehaviour
{
    public TimeText timeText;
    public float countFrom = 60f;

    private Action onCountedDown;
    private float endTime;

    public void Init(Action inOnCountedDown)
    {
        onCountedDown = inOnCountedDown;
        Restart();
    }

    private void Restart()
    {
        endTime = Time.unscaledTime + countFrom;
        timeText.SetTime(countFrom);
    }

    void Update()
    {
        if (onCountedDown == null || Time.unscaledTime < endTime)
        {
            return;
        }
        Restart();
        onCountedDown();
    }
}
