/*
 * A singleton that routes sound requests by event type to the SoundGroupComponents beneath it. It
 * also sets and stores the master music and effects volumes through an AudioMixer and reacts to
 * level events. Start collects the child groups into a static list, which each routing method
 * reads and skips while it is still null. Each static method forwards to the instance, which calls
 * the same method on every group whose eventType matches.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;


public class SoundManager : SingletonBase<SoundManager> {

    /// <summary>
    /// One mixer holds both exposed volume parameters, named by the two strings below.
    /// </summary>
    public AudioMixer musicMixer;

    public string musicVolumeName = "MusicGroupVolume";
    public string soundsVolumeName = "FxGroupVolume";

    /// <summary>
    /// Static and null until Start fills it.
    /// </summary>
    static List<SoundGroupComponent> soundGroupList = null;

    bool soundsEnabled = true;
    
    protected override void Awake()
    {
        base.Awake();
        // When willBeDestroyedImmedately is set, setup stops here and no settings listener is
        // added for this instance.
        if (willBeDestroyedImmedately)
        {
            return;
        }
        // Whenever settings change to an fx flag of false, every group except the
        // application-start ones stops.
        DataStructures.settingsController.AddDataListener((oldDs, newDs) =>
        {
            if (!newDs.fx)
            {
                StopAllSounds();
            }
        });

        // A sounds-off flag with a positive stored volume is switched back on at startup.
        if (!Data.GetSoundsOnOff() && Data.GetSoundsVolume() > 0f)
        {
            Data.SetSoundsOnOff(true);
        }
    }

    private void Start()
    {

        // Stored volumes go to the mixer first, and each setter also writes its value back to
        // Data.
        SetFxMasterVolume01(Data.GetSoundsVolume());
        SetMusicMasterVolume01(Data.GetMusicVolume());
        
        soundGroupList = new List<SoundGroupComponent>(GetComponentsInChildren<SoundGroupComponent>());
        var continuousList = new List<SoundGroupComponent>() ;
        foreach (var soundGroup in soundGroupList) {
            // Only groups whose type is not Continuous are kept, so Continuous groups get no play,
            // stop, fade or volume calls from this manager.
            if (soundGroup.groupType != SoundGroupType.Continuous) {
                continuousList.Add(soundGroup);
            }
        }
        soundGroupList = continuousList;
    }

    void OnEnable() {
        // Listener registration is limited to play mode, with the matching removal in OnDisable.
        if (!Application.isPlaying) return;
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable()
    {
        if (!Application.isPlaying) return;
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    void LevelEventRecieved(object sender, LevelEvent e)
    {
        // In the main menu, every event just enables sounds; the other branches apply only inside
        // levels.
        if (LevelLifecycleManager.IsThisMainMenu())
        {
            soundsEnabled = true;
        } else

        if (e.type == LevelEvent.Type.GameplayStarted)
        {
            soundsEnabled = false;
        }
        else if (e.type == LevelEvent.Type.LevelReadyToStart)
        {
            soundsEnabled = true;
            Play(SoundEventType.StartLevel, ignoreSoundsEnabled: false);
        }
        else if (e.type == LevelEvent.Type.ControlsDisabled || e.type == LevelEvent.Type.ReplayFinished)
        {
            if (soundGroupList != null)
            {
                foreach (var soundGroup in soundGroupList)
                {

                    // Controls being disabled or a replay ending cuts off all sources of StartStop
                    // and StartStopLooping groups.
                    if (soundGroup.groupType == SoundGroupType.StartStop || soundGroup.groupType == SoundGroupType.StartStopLooping)
                    {
                        soundGroup.StopAll();
                    }
                }
            }
        }
    }

    public static void Play(SoundEventType soundEventType, float volume = 1, float pitch = 1, bool ignoreSoundsEnabled = false) {
        Instance._Play(soundEventType, null, volume, pitch, ignoreSoundsEnabled);
    }

    public static void Play(SoundEventType soundEventType, GameObject caller, float volume = 1, float pitch = 1, bool ignoreSoundsEnabled = false) {
        Instance._Play(soundEventType, caller, volume, pitch, ignoreSoundsEnabled);
    }

    public static void Stop(SoundEventType soundEventType) {
        Instance._Stop(soundEventType, null);
    }

    public static void Stop(SoundEventType soundEventType, GameObject caller) {
        Instance._Stop(soundEventType, caller);
    }

    public static void SetVolume(SoundEventType soundEventType, float volume, float duration = 2) {
        Instance._SetVolume(soundEventType, volume, duration);
    }

    public static void ResetVolume(SoundEventType soundEventType, float duration = 2) {
        Instance._ResetVolume(soundEventType, duration);
    }

    public static void SetPitch(SoundEventType soundEventType, float pitch, float duration = 2) {
        Instance._SetPitch(soundEventType, pitch, duration);
    }

    public static void ResetPitch(SoundEventType soundEventType, float duration = 2) {
        Instance._ResetPitch(soundEventType, duration);
    }

    /// <summary>
    /// Every group with a matching event type plays, so one event can trigger several groups.
    /// </summary>
    void _Play(SoundEventType soundEventType, GameObject caller, float volume = 1, float pitch = 1, bool ignoreSoundsEnabled = false) {
        if (soundGroupList == null) return;
        foreach (var soundGroup in soundGroupList) {
            if (soundGroup.eventType == soundEventType) {
                soundGroup.Play(caller, volume, pitch);
            }
        }
    }

    void _SetVolume(SoundEventType soundEventType, float volume, float duration)
    {
        if (soundGroupList == null) return;
        foreach (var soundGroup in soundGroupList)
        {
            if (soundGroup.eventType == soundEventType)
            {
                soundGroup.SetVolume(volume, duration);
            }
        }
    }

    void _ResetVolume(SoundEventType soundEventType, float duration)
    {
        if (soundGroupList == null) return;
        foreach (var soundGroup in soundGroupList)
        {
            if (soundGroup.eventType == soundEventType)
            {
                soundGroup.ResetVolume(duration);
            }
        }
    }

    void _SetPitch(SoundEventType soundEventType, float pitch, float duration)
    {
        if (soundGroupList == null) return;
        foreach (var soundGroup in soundGroupList)
        {
            if (soundGroup.eventType == soundEventType)
            {
                soundGroup.SetPitch(pitch, duration);
            }
        }
    }

    void _ResetPitch(SoundEventType soundEventType, float duration)
    {
        if (soundGroupList == null) return;
        foreach (var soundGroup in soundGroupList)
        {
            if (soundGroup.eventType == soundEventType)
            {
                soundGroup.ResetPitch(duration);
            }
        }
    }

    /// <summary>
    /// With a null caller, each group's Stop(caller) only clears its volume modifier.
    /// </summary>
    void _Stop(SoundEventType soundEventType, GameObject caller) {
        if (soundGroupList == null) return;
        foreach (var soundGroup in soundGroupList) {
            if (soundGroup.eventType == soundEventType) {
                soundGroup.Stop(caller);
            }
        }
    }

    /// <summary>
    /// Groups for SoundOnApplicationStart are skipped; the others stop their last played source.
    /// </summary>
    private void StopAllSounds() {
        if (soundGroupList == null) return;
        foreach (var soundGroup in soundGroupList) {
            if (soundGroup.eventType != SoundEventType.SoundOnApplicationStart) {
                soundGroup.Stop();
            }
        }
    }

    /// <summary>
    /// Each flag chooses whether that property is tweened to the descriptor's target over its own
    /// duration.
    /// </summary>
    public static void FadeOutSound(SoundEventType type, SoundFadeDescriptor descriptor)
    {
        if (descriptor.fadeVolume)
        {
            SetVolume(type, descriptor.newVolume, descriptor.volumeDuration);
        }
        if (descriptor.fadePitch)
        {
            SetPitch(type, descriptor.newPitch, descriptor.pitchDuration);
        }
    }

    /// <summary>
    /// Returns volume and pitch, as flagged, to each group's start values over the given durations.
    /// </summary>
    public static void FadeInSound(SoundEventType type, SoundResetDescriptor descriptor)
    {
        if (descriptor.fadeVolume)
        {
            ResetVolume(type, descriptor.volumeDuration);
        }
        if (descriptor.fadePitch)
        {
            ResetPitch(type, descriptor.pitchDuration);
        }
    }

    /// <summary>
    /// Converts linear gain to decibels as 20 times log10: 1 gives 0 dB, 0.5 about -6 dB and 0.1
    /// gives -20 dB. Zero maps to -144 dB instead of negative infinity.
    /// </summary>
    public float LinearToDecibel(float linear)
    {
        float dB;

        if (linear != 0)
            dB = 20.0f * Mathf.Log10(linear);
        else
            dB = -144.0f;

        return dB;
    }

    public void SetMusicMasterVolume01(float value)
    {
        Debug.Log("setting music volume to:" + value);
        var dBs = LinearToDecibel(value);
        // The mixer takes decibels, while Data keeps the linear 0 to 1 value.
        musicMixer.SetFloat(musicVolumeName, dBs);
        Data.SetMusicVolume(value);
    }

    public void SetFxMasterVolume01(float value)
    {
        Debug.Log("setting sfx volume to:" + value);
        var dBs = LinearToDecibel(value);

        // Effects use the same mixer as music, under soundsVolumeName.
        musicMixer.SetFloat(soundsVolumeName, dBs);
        Data.SetSoundsVolume(value);
    }
}
