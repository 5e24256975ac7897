using System;

/// <summary>
/// Duration for RabbitUtils.PauseFor; the pause only counts down while isActive is true.
/// </summary>
[Serializable]
public class CoroutineTimerParam
{
    public float duration;
    public bool isActive;
}
