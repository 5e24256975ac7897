/*
 * Serializable parameter objects for sound fades. SoundFadeDescriptor carries target volume and
 * pitch, each with its own duration. SoundResetDescriptor carries only durations for returning to
 * the start values. In both, fadeVolume and fadePitch choose which of the two properties
 * SoundManager changes.
 */
using System;

[Serializable]
public class SoundResetDescriptor
{
    public float volumeDuration;
    public float pitchDuration;
    public bool fadeVolume = true;
    public bool fadePitch = true;

    public SoundResetDescriptor(float inVolumeDuration, float inPitchDuration, bool inFadeVolume = true, bool inFadePitch = true) {
        volumeDuration = inVolumeDuration;
        pitchDuration = inPitchDuration;
        fadeVolume = inFadeVolume;
        fadePitch = inFadePitch;
    }

    /// <summary>
    /// Both durations are 0, so the reset tween finishes at once instead of fading gradually.
    /// </summary>
    public static SoundResetDescriptor GetInstantDescriptor(bool inFadeVolume = true, bool inFadePitch = true) {
        return new SoundResetDescriptor(0, 0, inFadeVolume, inFadePitch);
    }

}

[Serializable]
public class SoundFadeDescriptor
{
    public float newVolume;
    public float volumeDuration;

    public float newPitch;
    public float pitchDuration;

    public bool fadeVolume = true;
    public bool fadePitch = true;

    public SoundFadeDescriptor(float inNewVolume, float inVolumeDuration, float inNewPitch, float inPitchDuration, bool inFadeVolume = true, bool inFadePitch = true) {
        this.newVolume = inNewVolume;
        this.volumeDuration = inVolumeDuration;

        this.newPitch = inNewPitch;
        this.pitchDuration = inPitchDuration;

        this.fadeVolume = inFadeVolume;
        this.fadePitch = inFadePitch;

    }

    /// <summary>
    /// Same as the constructor, with zero durations, so the new volume and pitch apply without a
    /// gradual fade.
    /// </summary>
    public static SoundFadeDescriptor GetInstantDescriptor(float inNewVolume, float inNewPitch, bool inFadeVolume = true, bool inFadePitch = true) {
        return new SoundFadeDescriptor(inNewVolume, 0, inNewPitch, 0, inFadeVolume, inFadePitch);
    }

}
