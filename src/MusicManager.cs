using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

/**
 * This manager is responsible for controlling the music among other things
 */
public class MusicManager : MultipleObjectsOnSingleton<SoundManager, MusicManager>
{
    private Coroutine startMusic;
    private Coroutine endMusic;

    [Space(10), InfoLabel("Arena to regular music descriptors")]
    public SoundFadeDescriptor musicFadeOutDescriptor;
    public SoundResetDescriptor musicFadeInDescriptor;

    public SoundFadeDescriptor arenaMusicFadeOutDescriptor;
    public SoundResetDescriptor arenaMusicFadeInDescriptor;

    [InfoLabel("Delay to wait for the music to fade in")]
    public float arenaMusicFadeDelay;

    [Space(10), InfoLabel("Inside arena music descriptors")]
    public SoundFadeDescriptor insideArenaMusicFadeOutDescriptor;
    public SoundResetDescriptor insideArenaMusicFadeinDescriptor;

    public SoundEventType firstTimeSound;
    public SoundEventType firstSpeedSound;
    public SoundEventType secondSpeedSound;
    public SoundEventType finishingSound;

    [InfoLabel("Delay to wait for music to fade out as the sound begins to play")]
    public float delayForSound;
    [InfoLabel("Delay to wait for music to fade in as the previous started to fade out")]
    public float delayForMusic;

    public bool musicSwitchHappening = false;

    private static List<SoundGroupComponent> musicGroupList = null;

    private static SoundGroupComponent lastPlayingMusic;
    
    protected override void Awake()
    {
        base.Awake();
        // Listeners are not registered when this instance is about to be destroyed as a duplicate.
        if (this.willBeDestroyedImmedately) return;

        DataStructures.settingsController.AddDataListener((oldDs, newDs) =>
        {
            // The listener acts only when the music setting itself changes. Changes to other
            // settings are ignored.
            if (oldDs.music != newDs.music)
            {
                if (!newDs.music)
                {
                    StopMusic();
                }
                else
                {
                    PlayMusic();
                }
            }
        });
        EventManager.AddLevelLifecycleEventListener(LevelLifecycleListener);
        EventManager.AddMenuLifecycleEventListener(MenuLifecycleListener);

        // Music is switched on if it was stored as off while the volume is still above zero.
        if (!Data.GetMusicOnOff() && Data.GetMusicVolume() > 0)
        {
            Data.SetMusicOnOff(true);
        }
    }

    public void StopArenaMusicCoroutines()
    {
        if (endMusic != null)
            StopCoroutine(endMusic);
        if (startMusic != null)
            StopCoroutine(startMusic);
    }

    public void SetArenaMusic()
    {
        // Any running start or end coroutine is stopped first, so two fades never act on the same
        // tracks at once.
        StopArenaMusicCoroutines();

        startMusic = StartCoroutine(DoStartArenaMusic());
    }

    public void RemoveArenaMusic()
    {
        StopArenaMusicCoroutines();

        endMusic = StartCoroutine(DoEndArenaMusic());
    }

    private IEnumerator DoStartArenaMusic()
    {
        FadeOutMusic(musicFadeOutDescriptor);
        // The regular music fades out during this delay before the arena track starts.
        yield return new WaitForSecondsRealtime(arenaMusicFadeDelay);
        // An instant fade to the arena fade-out level before Play makes the track start quiet and
        // then rise through FadeInSound, rather than starting at full volume.
        FadeOutSound(SoundEventType.ArenaMusicInfo, SoundFadeDescriptor.GetInstantDescriptor(arenaMusicFadeOutDescriptor.newVolume, arenaMusicFadeOutDescriptor.newPitch, arenaMusicFadeOutDescriptor.fadeVolume, arenaMusicFadeOutDescriptor.fadePitch));

        // Waiting one frame lets the instant volume and pitch change apply before the track is
        // played.
        yield return null;
        MusicManager.Play(SoundEventType.ArenaMusicInfo, gameObject);
        FadeInSound(SoundEventType.ArenaMusicInfo, arenaMusicFadeInDescriptor);

        // The handle is cleared once the coroutine finishes, so StopArenaMusicCoroutines only
        // stops coroutines that are still running.
        startMusic = null;
    }

    private IEnumerator DoEndArenaMusic()
    {
        FadeOutSound(SoundEventType.ArenaMusicInfo, arenaMusicFadeOutDescriptor);
        // The arena track is stopped only after its fade-out has had arenaMusicFadeDelay to run.
        // After that the regular music fades back in.
        yield return new WaitForSecondsRealtime(arenaMusicFadeDelay);
        Stop(SoundEventType.ArenaMusicInfo, gameObject);
        FadeInMusic(musicFadeInDescriptor);

        endMusic = null;
    }

    public void EndPlayMusic()
    {
        StartCoroutine(DoEndPlayMusic());
    }

    private IEnumerator DoEndPlayMusic()
    {
        // The whole restore happens only after a StartMusicSwitch(true). Calling this without one
        // does nothing.
        if (musicSwitchHappening)
        {
            // The info track is marked as playing before it is replayed below.
            ForceIsPlaying(SoundEventType.ArenaMusicInfo, true);

            // The flag is cleared before the first wait, so a second EndPlayMusic that arrives
            // during the waits does nothing.
            musicSwitchHappening = false;
            SoundManager.Play(finishingSound);

            yield return new WaitForSecondsRealtime(delayForSound);

            // All three speed tracks are faded out because the track that is currently playing is
            // not tracked here.
            FadeOutSound(SoundEventType.ArenaMusic1, insideArenaMusicFadeOutDescriptor);
            FadeOutSound(SoundEventType.ArenaMusic2, insideArenaMusicFadeOutDescriptor);
            FadeOutSound(SoundEventType.ArenaMusic3, insideArenaMusicFadeOutDescriptor);

            yield return new WaitForSecondsRealtime(delayForMusic);

            Stop(SoundEventType.ArenaMusic1, gameObject);
            Stop(SoundEventType.ArenaMusic2, gameObject);
            Stop(SoundEventType.ArenaMusic3, gameObject);

            // This repeats the same sequence as the arena-music start: an instant drop, one frame,
            // then Play and a fade-in back to the reset level.
            FadeOutSound(SoundEventType.ArenaMusicInfo, SoundFadeDescriptor.GetInstantDescriptor(arenaMusicFadeOutDescriptor.newVolume, arenaMusicFadeOutDescriptor.newPitch, arenaMusicFadeOutDescriptor.fadeVolume, arenaMusicFadeOutDescriptor.fadePitch));

            yield return null;
            MusicManager.Play(SoundEventType.ArenaMusicInfo, gameObject);
            FadeInSound(SoundEventType.ArenaMusicInfo, arenaMusicFadeInDescriptor);
        }
    }

    public void StartMusicSwitch(bool firstTime = false)
    {
        StartCoroutine(DoMusicSwitch(firstTime));
    }

    private IEnumerator DoMusicSwitch(bool firstTime)
    {
        // The retries left choose the step. 3 moves from the info track to ArenaMusic1, 2 from
        // ArenaMusic1 to ArenaMusic2, and 1 from ArenaMusic2 to ArenaMusic3. Any other count maps
        // ArenaMusic1 to itself, which counts as no change.
        int retriesCount = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.retries;
        SoundEventType lastArenaSoundType;
        SoundEventType arenaSoundType;
        SoundEventType staticSound;

        switch(retriesCount)
        {
            case 3:
                lastArenaSoundType = SoundEventType.ArenaMusicInfo;
                arenaSoundType = SoundEventType.ArenaMusic1;
                staticSound = firstTimeSound;
                break;
            case 2:
                lastArenaSoundType = SoundEventType.ArenaMusic1;
                arenaSoundType = SoundEventType.ArenaMusic2;
                staticSound = firstSpeedSound;
                break;
            case 1:
                lastArenaSoundType = SoundEventType.ArenaMusic2;
                arenaSoundType = SoundEventType.ArenaMusic3;
                staticSound = secondSpeedSound;
                break;
            default:
                lastArenaSoundType = SoundEventType.ArenaMusic1;
                arenaSoundType = SoundEventType.ArenaMusic1;
                staticSound = firstTimeSound;
                break;
        }

        // On the first switch the first-time cue is always used, whatever the retry count. The
        // flag is also set so that EndPlayMusic later restores the info track.
        if(firstTime)
        {
            staticSound = firstTimeSound;
            musicSwitchHappening = true;
        }
        else if(lastArenaSoundType == arenaSoundType)
        {
            yield break;
        }

        SoundManager.Play(staticSound);

        // The next track is loaded while the cue sound plays, so it is ready once delayForSound
        // has passed.
        ForceLoad(arenaSoundType);

        // Realtime waits keep the cue and fade timing correct even when Time.timeScale is changed,
        // for example while paused.
        yield return new WaitForSecondsRealtime(delayForSound);

        // On the first switch the info track is faded out and every speed track is stopped.
        // Treating the info track as the previous one means the Stop below silences it.
        if(firstTime)
        {
            FadeOutSound(SoundEventType.ArenaMusicInfo, arenaMusicFadeOutDescriptor);
            Stop(SoundEventType.ArenaMusic1, gameObject);
            Stop(SoundEventType.ArenaMusic2, gameObject);
            Stop(SoundEventType.ArenaMusic3, gameObject);
            lastArenaSoundType = SoundEventType.ArenaMusicInfo;
        }
        else
        {
            FadeOutSound(lastArenaSoundType, insideArenaMusicFadeOutDescriptor);
        }

        yield return new WaitForSecondsRealtime(delayForMusic);

        // The previous track is stopped only after delayForMusic, so its fade-out has time to run.
        Stop(lastArenaSoundType, gameObject);

        // The next speed track is set to the inside-arena faded level at once, so the fade-in
        // below starts from the same level the previous track faded down to.
        FadeOutSound(arenaSoundType, SoundFadeDescriptor.GetInstantDescriptor(insideArenaMusicFadeOutDescriptor.newVolume, insideArenaMusicFadeOutDescriptor.newPitch, insideArenaMusicFadeOutDescriptor.fadeVolume, insideArenaMusicFadeOutDescriptor.fadePitch));

        yield return null;
        MusicManager.Play(arenaSoundType, gameObject);
        FadeInSound(arenaSoundType, insideArenaMusicFadeinDescriptor);
    }

    private void LevelLifecycleListener(object sender, LevelLifecycleEvent e)
    {
    }

    private void MenuLifecycleListener(object sender, MenuLifecycleEvent e)
    {
        // Only these four route changes affect music. Every other transition leaves the music as
        // it is.
        if (e.oldSnapshot.routeTag == RouteTypeTag.MAIN_MENU && e.newSnapshot.routeTag == RouteTypeTag.ARENA_MENU)
        {
            SetArenaMusic();
        }
        else if (e.oldSnapshot.routeTag == RouteTypeTag.ARENA_MENU && e.newSnapshot.routeTag == RouteTypeTag.MAIN_MENU)
        {
            RemoveArenaMusic();
        }
        else if (e.oldSnapshot.routeTag == RouteTypeTag.ARENA && e.newSnapshot.routeTag == RouteTypeTag.ARENA_MENU)
        {
            EndPlayMusic();
        }
        else if (e.oldSnapshot.routeTag == RouteTypeTag.LEVEL && e.newSnapshot.routeTag == RouteTypeTag.ARENA_MENU)
        {
            EndPlayMusic();
        }
    }

    /**
	*  Start is called when the script is initialized
	*/
	void Start () 
	{
        // Only Continuous groups are kept. The list is static, and until Start runs every call
        // that checks it for null does nothing.
        musicGroupList = new List<SoundGroupComponent>(GetComponentsInChildren<SoundGroupComponent>());
        List<SoundGroupComponent> newMusicList = new List<SoundGroupComponent>();
        foreach(SoundGroupComponent groupComponent in musicGroupList)
        {
            if(groupComponent.groupType == SoundGroupType.Continuous)
            {
                newMusicList.Add(groupComponent);
            }
        }
        musicGroupList = newMusicList;
    }
    /**
 * Called when the script is enabled
 */
    void OnEnable()
    {
        if (!Application.isPlaying) // for some reason DOTween reactivates components on exit
        {
            return;
        }
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    /**
     * Called when the script is disabled
     */
    void OnDisable()
    {
        if (!Application.isPlaying) // for some reason DOTween reactivates components on exit
        {
            return;
        }
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    /**
     * Catch all level events
     * @param LevelEvent newEvent The last LevelEvent
     */
    void LevelEventRecieved(System.Object sender, LevelEvent e)
    {
        // Pass this one because main menu is responsible for putting the lists in place
        if (LevelLifecycleManager.IsThisMainMenu()) return;
    }

    /**
     * This method is used to play a sound without an emmiter object
     * @param SoundEventType soundEvent The type of the sound is going to be played
     * @param float volume The volume of the sound. If not passed, it will be kept the same
     * @param float pitch The pitch of the sound. If not passed, it will be kept the same
     */
    public static void Play(SoundEventType soundEventType, float volume = 1, float pitch = 1, bool ignoreSoundsEnabled = false)
    {
        // With no caller, this passes null, so the groups get no emitter object.
        Instance._Play(soundEventType, null, volume, pitch, ignoreSoundsEnabled);
    }

    /**
     * This method is used to play a sound with an emmiter object
     * @param SoundEventType soundEvent The type of the sound is going to be played
     * @param GameObject caller The game object that started the sound
     * @param float volume The volume of the sound. If not passed, it will be kept the same
     * @param float pitch The pitch of the sound. If not passed, it will be kept the same
     */
    public static void Play(SoundEventType soundEventType, GameObject caller, float volume = 1, float pitch = 1, bool ignoreSoundsEnabled = false)
    {
        Instance._Play(soundEventType, caller, volume, pitch, ignoreSoundsEnabled);
    }

    /**
     * This method is used to stop a sound without an emmiter object
     * @param SoundEventType soundEvent The type of the sound is going to be played
     */
    public static void Stop(SoundEventType soundEventType)
    {
        Instance._Stop(soundEventType, null);
    }

    /**
     * This method is used to stop a sound with an emmiter object
     * @param SoundEventType soundEvent The type of the sound is going to be played
     * @param GameObject caller The game object that started the sound
     */
    public static void Stop(SoundEventType soundEventType, GameObject caller)
    {
        Instance._Stop(soundEventType, caller);
    }

    /**
     * Sets a sound volume from the soundEvents dictionary
     */
    public static void SetVolume(SoundEventType soundEventType, float volume, float duration = 2)
    {
        Instance._SetVolume(soundEventType, volume, duration);
    }

    /**
     * Resets a sound volume from the soundEvents dictionary
     */
    public static void ResetVolume(SoundEventType soundEventType, float duration = 2)
    {
        Instance._ResetVolume(soundEventType, duration);
    }

    /**
     * Sets a sound pitch from the soundEvents dictionary
     */
    public static void SetPitch(SoundEventType soundEventType, float pitch, float duration = 2)
    {
        Instance._SetPitch(soundEventType, pitch, duration);
    }

    /**
     * Resets a sound pitch from the soundEvents dictionary
     */
    public static void ResetPitch(SoundEventType soundEventType, float duration = 2)
    {
        Instance._ResetPitch(soundEventType, duration);
    }

    /// <summary>
    /// Every Continuous group with this event type has its playing flag set directly, without
    /// playing or stopping any sound.
    /// </summary>
    void ForceIsPlaying(SoundEventType soundEventType, bool newIsPlaying)
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
            {
                g.isPlaying = newIsPlaying;
            }
        }
    }

    void ForceLoad(SoundEventType soundEventType)
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
            {
                g.ForceLoad();
            }
        }
    }

    /**
     * This method is used to play a sound with an emmiter object
     * @param SoundEventType soundEvent The type of the sound is going to be played
     * @param GameObject caller The game object that started the sound
     * @param float volume The volume of the sound. If not passed, it will be kept the same
     * @param float pitch The pitch of the sound. If not passed, it will be kept the same
     */
    void _Play(SoundEventType soundEventType, GameObject caller, float volume = 1, float pitch = 1, bool ignoreSoundsEnabled = false)
    {
        if (musicGroupList == null) return;
        // Every Continuous group with this event type is played. If none match, nothing happens.
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
            {
                g.Play(caller, volume, pitch);
            }
        }
    }

    /**
     * Sets a sound volume from the soundEvents dictionary
     */
    void _SetVolume(SoundEventType soundEventType, float volume, float duration)
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
            {
                g.SetVolume(volume, duration);
            }
        }
    }

    /**
     * Resets a sound volume from the soundEvents dictionary
     */
    void _ResetVolume(SoundEventType soundEventType, float duration)
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
            {
                g.ResetVolume(duration);
            }
        }
    }

    /**
     * Sets a sound pitch from the soundEvents dictionary
     */
    void _SetPitch(SoundEventType soundEventType, float pitch, float duration)
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
            {
                g.SetPitch(pitch, duration);
            }
        }
    }


    /**
     * Resets a sound pitch from the soundEvents dictionary
     */
    void _ResetPitch(SoundEventType soundEventType, float duration)
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
            {
                g.ResetPitch(duration);
            }
        }
    }

    /**
     * This method is used to stop a sound with an emmiter object
     * @param SoundEventType soundEvent The type of the sound is going to be played
     * @param GameObject caller The game object that started the sound
     */
    void _Stop(SoundEventType soundEventType, GameObject caller)
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            if (g.eventType == soundEventType)
                g.Stop(caller);
        }
    }

    private static void PlayMusic()
    {
        if (musicGroupList == null) return;
        // The remembered track is resumed at volume 1 and pitch 1, then forgotten, so it is
        // resumed only once.
        if (lastPlayingMusic != null)
        {
            lastPlayingMusic.Play(1, 1);
            lastPlayingMusic = null;
        }

        foreach (SoundGroupComponent g in musicGroupList)
        {
            // Music groups are resumed without changing their volume or pitch.
            if (g.eventType == SoundEventType.Music)
                g.PlayWithoutChanges();
        }
    }

    private void StopMusic()
    {
        if (musicGroupList == null) return;
        foreach (SoundGroupComponent g in musicGroupList)
        {
            // The last group in the list that is playing and is not of type Music is remembered,
            // so it can be resumed when music is turned back on. Every group is stopped, including
            // Music groups.
            if (g.isPlaying && g.eventType != SoundEventType.Music)
            {
                lastPlayingMusic = g;
            }
            g.Stop();
        }
    }

    public static void FadeOutMusic(SoundFadeDescriptor descriptor)
    {
        FadeOutSound(SoundEventType.Music, descriptor);
    }

    public static void FadeInMusic(SoundResetDescriptor descriptor)
    {
        FadeInSound(SoundEventType.Music, descriptor);
    }

    public static void FadeOutSound(SoundEventType type, SoundFadeDescriptor descriptor)
    {
        // Volume and pitch are faded independently. A descriptor with both flags false changes
        // nothing.
        if (descriptor.fadeVolume)
        {
            SetVolume(type, descriptor.newVolume, descriptor.volumeDuration);
        }

        if (descriptor.fadePitch)
        {
            SetPitch(type, descriptor.newPitch, descriptor.pitchDuration);
        }
    }

    public static void FadeInSound(SoundEventType type, SoundResetDescriptor descriptor)
    {
        // This resets only the parts whose flag is set, using their own durations.
        if (descriptor.fadeVolume)
        {
            ResetVolume(type, descriptor.volumeDuration);
        }

        if (descriptor.fadePitch)
        {
            ResetPitch(type, descriptor.pitchDuration);
        }
    }

    public static void FadeOutNormalMusicInCutscene()
    {
        // The cutscene target volume, pitch and durations all come from the current scene's level
        // settings.
        SetVolume(SoundEventType.Music, LoadManager.Instance.currentSceneData.levelSettings.musicVolume, LoadManager.Instance.currentSceneData.levelSettings.musicFadeDuration);
        SetPitch(SoundEventType.Music, LoadManager.Instance.currentSceneData.levelSettings.musicPitch, LoadManager.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
    }

    public static void ResetVolumeAndPitch(float volumeDuration, float pitchDuration)
    {
        // Volume and pitch reset on separate durations, so one can finish before the other.
        ResetVolume(SoundEventType.Music, volumeDuration);
        ResetPitch(SoundEventType.Music, pitchDuration);
    }
}

/**
 * A sound caller holds information regarding the one who started this sound
 */
class SoundCaller
{

    public int instanceID;
    public int index;

    /**
     * Constructs the object with all fields to be set
     * @param int instanceID The instance ID of the calling GameObject
     * @param int index The index of the iterate sound that is being played
     */
    public SoundCaller(GameObject caller, int inIndex)
    {
        // The caller must not be null, because its instance ID is read at once.
        instanceID = caller.GetInstanceID();
        index = inIndex;
    }
}
