/*
 * Plays its configured sound event through SoundManager using its own volume and pitch.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UISound : MonoBehaviour
{
    public SoundEventType soundType = SoundEventType.Click;

    public float pitch = 1f;

    public float volume = 1f;

    public void Play()
    {
        SoundManager.Play(soundType, volume, pitch, false);
    }
}
