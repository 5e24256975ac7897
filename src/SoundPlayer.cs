/*
 * Plays one configured sound through SoundManager on Start (one frame late), on enable, or on
 * request, and can stop it on disable. The GameObject is passed as the sound's owner only when
 * stopOnDisable is set; StopSoundPlayer names that same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//plays some music or sound FX
//with some optional parameters
public class SoundPlayer : MonoBehaviour
{
    public bool playOnStart = true;
    public bool stopOnDisable;
    public bool playOnEnable;

    public float volume = 1;

    public float pitch = 1;

    [Space(6)]
    public SoundEventType sound;

    void Start()
    {
        if (playOnStart)
        {
            PlaySound(true);
        }
    }

    private void OnEnable()
    {
        if (playOnEnable)
        {
            PlaySoundPlayer();
        }
    }

    private void OnDisable()
    {
        if (stopOnDisable)
        {
            StopSoundPlayer();
        }
    }

    public void PlaySound(bool skipFrame = false)
    {
        StartCoroutine(_Play(skipFrame));
    }

    /// <summary>
    /// Parameterless entry point that plays without the one-frame delay.
    /// </summary>
    public void PlaySoundPlayer()
    {
        PlaySound();
    }

    IEnumerator _Play(bool skipFrame)
    {
        if (skipFrame)
        {
            // Yielding null postpones playback by one frame.
            yield return null;
        }

        print("----------playing sound");

        // With stopOnDisable off, no owner is passed.
        SoundManager.Play(sound, stopOnDisable ? gameObject : null, volume, pitch);
    }

    public void StopSoundPlayer()
    {
        SoundManager.Stop(sound, gameObject);
    }
}
