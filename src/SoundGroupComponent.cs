/*
 * A MonoBehaviour that plays random clips through its own pool of AudioSources, obtained in Awake
 * and used round-robin. currentSource marks the source the next play will take, and the one before
 * it is the last one played. Each play runs through the _Play coroutine, which applies override
 * rules and per-caller registration, picks a clip, counts loaded clip data in a static map shared
 * by all groups, and sets pitch and volume. Update restarts finished sounds for looping group
 * types, while Stop, Stop(caller) and StopAll end playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine.Audio;

public class SoundGroupComponent : MonoBehaviour
{
    [Tooltip("Category type: music off will turn off music sounds, sfx off will turn of sfxs")]
    public SoundType soundType = SoundType.Sfx;
    public SoundGroupType groupType;
    [Space(10)]
    [InfoLabel("Group type continuous ignores amount of audio sources.")]
    [Header("Play logic")]
    [Tooltip("On which event to play the sound")]
    public SoundEventType eventType;

    [Space(10)]
    [Header("Sounds")]

    public AudioClip[] sounds;

    [Space(10)]
    [Header("Sound settings")]
    [Tooltip( "Mixer will be combined with the other settings, keep them at default if you want to only use the mixer")]

    public AudioMixerGroup mixer;
    [SerializeField]public float volume = 1;
    [SerializeField]public float pitch = 1;

    [Space(5)]
    [InfoLabel("If use random pitch range is true, then pitch value is not important and vice versa")]
    [Space(5)]
    public bool useRandomPitchRange;
    public Vector2 randomPitchRange = Vector2.one;

    [Space(10)]
    [Header("Play settings")]
    public float delayToPlay;
    /// <summary>
    /// Number of sources to rotate through; GenerateSources forces it to 1 for Continuous groups.
    /// It must be at least 1, because the source getters take the index modulo this count.
    /// </summary>
    public int audioSourcesCount = 1;

    [Space(10)]
    [InfoLabel("If override previous sound on play is false, override timeouts will be ignored")]
    [Space(5)]
    public bool overridePreviousSoundOnPlay = true;
    [Tooltip ("Amount of time a sound will be played until overriden")]
    public float overrideTimeout = 0.2f;

    [Space(5)]
    [InfoLabel("If a sound has preloaded false, this will force it to load before a new clip")]
    public bool automaticPreloading = true;
    public bool useOverrideTimeout = false;
    /// <summary>
    /// Load counts keyed by clip name, shared by every group because the field is static; a clip's
    /// data is unloaded only when its count drops to zero.
    /// </summary>
    public static Dictionary<string, int> loadedSounds = new Dictionary<string, int>();

    public bool singleLoopingPreload = false;
    /// <summary>
    /// True while this group's singleLoopingPreload load is counted, so that load is taken once and
    /// released once.
    /// </summary>
    private bool alreadyLoaded = false;

    /// <summary>
    /// Index into sounds of the clip last chosen; continuous music uses it to avoid repeating a
    /// clip.
    /// </summary>
    private int lastClipNumber;
    private AudioSource[] sources;
    private int currentSource;
    [HideInInspector]
    public bool isPlaying;
    bool shouldTryToPlayMusic = true;
    /// <summary>
    /// Callers that started a sound, each tied to the index of the source it played on, so
    /// Stop(caller) can stop that exact source.
    /// </summary>
    List<SoundCaller> callers;

    /// <summary>
    /// startVolume and startPitch hold the inspector values captured in Awake, which the Reset
    /// methods return to.
    /// </summary>
    float startVolume = 1;
    float startPitch;

    /// <summary>
    /// A value of -1 means no modifier; looping group types keep their first non-1 volume here
    /// until Stop clears it.
    /// </summary>
    float currentVolumeModifier = -1;

    /// <summary>
    /// Counts one more load of the named clip, adding it with a count of 1 the first time.
    /// </summary>
    public static void LoadedSound(string sound)
    {
        if (loadedSounds.ContainsKey(sound))
        {
            loadedSounds[sound]++;
        }
        else
        {
            loadedSounds.Add(sound, 1);
        }
    }
    /// <summary>
    /// Drops one load and returns true when the clip may be unloaded: when its count reaches zero
    /// (clamped, never negative) or when the name was never counted. Example: from a count of 2,
    /// the first call returns false with 1 left and the second returns true.
    /// </summary>
    public static bool UnloadedSound(string sound)
    {
        if (loadedSounds.ContainsKey(sound))
        {
            loadedSounds[sound] -- ;
            if (loadedSounds[sound] <= 0)
            {
                loadedSounds[sound] = 0;
                return true;
            }
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// A Continuous group always gets a single source, whatever the inspector count, and the index
    /// restarts at 0.
    /// </summary>
    void GenerateSources() {
        if (groupType == SoundGroupType.Continuous)
        {
            audioSourcesCount = 1;
        }
        _GenerateSources();
        currentSource = 0;
    }



    void _GenerateSources()
    {
        sources = new AudioSource[audioSourcesCount];
        // A Continuous group reuses an AudioSource already on the GameObject, changing only its
        // mixer; if there is none, it falls through and adds one like the other types.
        if (groupType == SoundGroupType.Continuous)
        {
            

            AudioSource source = gameObject.GetComponent<AudioSource>();
            if (source != null)
            {
                sources[0] = source;
                if (mixer != null)
                {
                    source.outputAudioMixerGroup = mixer;
                }
                return;
            }
        }
        for (int i = 0; i < audioSourcesCount; i++)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            if (mixer != null)
            {
                source.outputAudioMixerGroup = mixer;
            }
            sources[i] = source;
        }
    }

    /// <summary>
    /// Sources must exist before anything plays, since every getter indexes them.
    /// </summary>
    public void Awake() {
        startVolume = volume;
        GenerateSources();
        startPitch = pitch;
        callers = new List<SoundCaller>();
    }

    /// <summary>
    /// Returns the source for this play and advances the index with wraparound: with 3 sources and
    /// index 2, it returns sources[2] and sets the index to 0.
    /// </summary>
    AudioSource GetNewAudioSource() {
        var source = sources[currentSource];
        currentSource = (currentSource + 1) % audioSourcesCount;
        return source;
    }

    /// <summary>
    /// The source at the current index, which the next play will take; in a single-source group it
    /// is also the one playing.
    /// </summary>
    AudioSource GetCurrentAudioSource()
    {
        var source = sources[currentSource];
        return source;
    }

    /// <summary>
    /// Returns the same source as GetCurrentAudioSource; _Play uses it to test whether the source
    /// it is about to reuse is still sounding.
    /// </summary>
    AudioSource GetNextAudioSoruce()
    {
        var source = sources[currentSource];
        return source;
    }

    /// <summary>
    /// The source of the most recent play, one step behind the index: with 3 sources and index 0,
    /// this is sources[2]. Adding audioSourcesCount keeps the left operand non-negative.
    /// </summary>
    private AudioSource GetLastAudioSource()
    {
        return sources[(currentSource + audioSourcesCount - 1) % audioSourcesCount];
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so Sfx groups need sounds on and Music groups need music
    /// on; any other type never plays.
    /// </summary>
    bool CanIPlay() {
        bool canStart = soundType == SoundType.Sfx && Data.GetSoundsOnOff() || (soundType == SoundType.Music && Data.GetMusicOnOff());
        return canStart;
    }
    /// <summary>
    /// Restarts the current source with the clip, volume and pitch it already has, skipping delay,
    /// override checks and the index advance.
    /// </summary>
    public void PlayWithoutChanges()
    {
        // Keeps Update from starting another music clip until UpdateShouldPlayMusic re-enables
        // restarts.
        shouldTryToPlayMusic = false;
        if (CanIPlay() && gameObject != null)
        {
            GetCurrentAudioSource().Play();
            isPlaying = true;
            if (groupType == SoundGroupType.Continuous && soundType == SoundType.Music)
            {
                StartCoroutine(UpdateShouldPlayMusic());
            }
        }
    }
    public void Play(float inVolume = 1, float inPitch = 1) {
        shouldTryToPlayMusic = false;
        if (CanIPlay() && gameObject != null)
        {
            StartCoroutine(_Play(inVolume, inPitch, null));
        }
    }
    /// <summary>
    /// Tweens the current source toward inVolume scaled by the start volume and stores that as
    /// volume for later plays: with a start of 0.8 and inVolume 0.5, the target is 0.4. The
    /// per-instance tween id lets a new call kill a running fade.
    /// </summary>
    public void SetVolume(float inVolume, float duration = 2)
    {
        if (inVolume != GetCurrentAudioSource().volume)
        {
            DOTween.Kill("VolumeSet" + GetInstanceID());
            GetCurrentAudioSource().DOFade(inVolume * startVolume, duration).SetId("VolumeSet" + GetInstanceID());
            volume = inVolume * startVolume;
        }
    }
    public void ResetVolume(float duration = 2)
    {
        if (startVolume != GetCurrentAudioSource().volume)
        {
            DOTween.Kill("VolumeSet" + GetInstanceID());
            GetCurrentAudioSource().DOFade(startVolume, duration).SetId("VolumeSet" + GetInstanceID());
            volume = startVolume;
        }
    }
    /// <summary>
    /// Pitch targets are absolute, not scaled by the start pitch; the stored pitch also feeds later
    /// plays.
    /// </summary>
    public void SetPitch(float inPitch, float duration = 2) {
        if (inPitch != GetCurrentAudioSource().pitch)
        {
            DOTween.Kill("PitchSet" + GetInstanceID());
            GetCurrentAudioSource().DOPitch(inPitch, duration).SetId("PitchSet" + GetInstanceID());
            pitch = inPitch;

        }
    }
    public void ResetPitch(float duration = 2) {
        if (startPitch != GetCurrentAudioSource().pitch)
        {
            DOTween.Kill("PitchSet" + GetInstanceID());
            GetCurrentAudioSource().DOPitch(startPitch, duration).SetId("PitchSet" + GetInstanceID());
            pitch = startPitch;
        }
    }
    
    /// <summary>
    /// With a null caller, _Play skips registration, so SoundManager can send every request through
    /// this overload.
    /// </summary>
    public void Play(GameObject caller, float inVolume = 1, float inPitch = 1) {
        shouldTryToPlayMusic = false;
        if (CanIPlay())
        {
            StartCoroutine(_Play(inVolume, inPitch, caller));
        }
    }

    IEnumerator _Play(float inVolume, float inPitch, GameObject caller) {
        if (delayToPlay != 0)
        {
            // The wait uses real time, so Time.timeScale does not stretch the delay.
            yield return new WaitForSecondsRealtime(delayToPlay);
        }
        // With overriding off, a play is dropped while the source it would reuse is still
        // sounding.
        if (!overridePreviousSoundOnPlay && GetNextAudioSoruce().isPlaying) {
            yield break;
        }
        // With the timeout on, a sound cannot be cut off during its first overrideTimeout seconds:
        // at 0.2, a play arriving 0.1 s in is dropped, while one at 0.3 s replaces it.
        if (useOverrideTimeout && GetNextAudioSoruce().isPlaying && GetNextAudioSoruce().time < overrideTimeout) {
            yield break;
        }
        // A caller that is already registered cannot start another sound until Stop(caller)
        // removes it.
        if (caller != null && callers.Any(c => c.instanceID == caller.GetInstanceID())) yield break;
        if (caller != null) {
            // Registration happens before the index advances, so it records the source this play
            // will use and replaces any earlier caller of that source.
            callers.RemoveAll(c => c.index == currentSource);
            callers.Add(new SoundCaller(caller, currentSource));
        }


        //Doing preloading stuff
        AudioSource source = GetCurrentAudioSource();
        // Before the reused source takes a new clip, its old clip's count is dropped, and the data
        // is unloaded once no group counts it; clips with preloadAudioData set are left alone.
        if (automaticPreloading && source.clip != null && !source.clip.preloadAudioData && UnloadedSound(source.clip.name)) {
            source.clip.UnloadAudioData();
        }


        source = GetNewAudioSource();
        if (groupType == SoundGroupType.Continuous && soundType == SoundType.Music) {
            // Continuous music never repeats the last clip: the step is 1 to length-1, because
            // integer Random.Range excludes its max. With 4 clips and a last index of 1, the next
            // is 2, 3 or 0.
            lastClipNumber = (lastClipNumber + (UnityEngine.Random.Range(0, sounds.Length - 1) + 1)) % sounds.Length;
        }
        else {
            // Other groups pick any clip uniformly, repeats allowed.
            lastClipNumber = UnityEngine.Random.Range(0, sounds.Length);
        }
        source.clip = sounds[lastClipNumber];
        // Clip data that is not preloaded is loaded and counted here, which balances the unload
        // when this source is next reused.
        if (automaticPreloading && !source.clip.preloadAudioData)
        {
            LoadedSound(source.clip.name);
            source.clip.LoadAudioData();
        }
        if (singleLoopingPreload && !alreadyLoaded)
        {
            LoadedSound(source.clip.name);
            source.clip.LoadAudioData();
            alreadyLoaded = true;
        }

        //Preloading is finished



        if (useRandomPitchRange) {
            // The random range is scaled by inPitch: a range of (0.9, 1.1) with inPitch 2 gives
            // 1.8 to 2.2, and the pitch field is not used.
            source.pitch = UnityEngine.Random.Range(randomPitchRange.x * inPitch, randomPitchRange.y * inPitch);
        } else {
            source.pitch = pitch * inPitch;
        }

        // Update's restarts call Play with volume 1, so the first non-1 volume is kept for looping
        // groups until Stop.
        if (groupType == SoundGroupType.StartStopLooping)
        {
            if (inVolume != 1 && currentVolumeModifier == -1)
            {
                currentVolumeModifier = inVolume;
            }
        }

        if (groupType == SoundGroupType.ArenaContinuous)
        {
            if (inVolume != 1 && currentVolumeModifier == -1)
            {
                currentVolumeModifier = inVolume;
            }
        }

        // Example: a modifier of 0.5 and volume of 0.8 give 0.4 on every restart until Stop clears
        // the modifier.
        if (currentVolumeModifier != -1)
        {
            source.volume = currentVolumeModifier * volume;
        }
        else
        {
            source.volume = inVolume * volume;
        }
        
        source.Play();
        isPlaying = true;

        if (groupType == SoundGroupType.Continuous && soundType == SoundType.Music) {
            StartCoroutine(UpdateShouldPlayMusic());
        }
    }

    /// <summary>
    /// Application-start music begins by itself, since SoundManager never calls Continuous groups.
    /// </summary>
    void Start () {

        if (groupType == SoundGroupType.Continuous && soundType == SoundType.Music && eventType == SoundEventType.SoundOnApplicationStart)
        {
            Play();
        }
    }

    /// <summary>
    /// Update waits one real-time second before it may again treat the music as finished and start
    /// a new clip.
    /// </summary>
    IEnumerator UpdateShouldPlayMusic() { 
        yield return new WaitForSecondsRealtime(1f);
        shouldTryToPlayMusic = true;
    }

    void OnApplicationPause(bool paused)
    {
        // Resuming from pause suspends the restart check for a second; losing focus below does the
        // same.
        if (groupType == SoundGroupType.Continuous && soundType == SoundType.Music && paused == false) {
            shouldTryToPlayMusic = false;
            StartCoroutine(UpdateShouldPlayMusic());
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (groupType == SoundGroupType.Continuous && soundType == SoundType.Music && focus == false) {
            shouldTryToPlayMusic = false;
            StartCoroutine(UpdateShouldPlayMusic());
        }
    }

    /// <summary>
    /// Looping types restart when the last played source has finished while isPlaying is still set.
    /// Continuous checks its only source and also needs shouldTryToPlayMusic. Restarts go through
    /// Play and CanIPlay, so nothing restarts while the category is off.
    /// </summary>
    void Update () {
        switch (groupType)
        {
            case SoundGroupType.Continuous:
                if (isPlaying && !GetCurrentAudioSource().isPlaying && shouldTryToPlayMusic)
                {
                    Debug.Log("Starting new music");
                    Play();
                }
                break;

            case SoundGroupType.StartStopLooping:
                if (isPlaying && !GetLastAudioSource().isPlaying)
                {
                    Debug.Log("looping again");
                    Play();
                }
                break;

            case SoundGroupType.ArenaContinuous:
                if (isPlaying && !GetLastAudioSource().isPlaying)
                {
                    Debug.Log("looping again");
                    Play();
                }
                break;

        }
    }

    /// <summary>
    /// Stops only the last played source and releases the single preload once no group still counts
    /// its clip. The volume modifier is cleared even when nothing was playing.
    /// </summary>
    public void Stop() {
        if (isPlaying)
        {
            isPlaying = false;
            GetLastAudioSource().Stop();
            if (singleLoopingPreload && alreadyLoaded && UnloadedSound(GetLastAudioSource().clip.name))
            {
                GetLastAudioSource().clip.UnloadAudioData();
                alreadyLoaded = false;
            }
        }
        currentVolumeModifier = -1;
    }

    public void ForceLoad()
    {
        if (singleLoopingPreload && !alreadyLoaded)
        {
            GetCurrentAudioSource().clip = sounds[0];
            alreadyLoaded = true;
            GetCurrentAudioSource().clip.LoadAudioData();
        }
    }

    /// <summary>
    /// Stops the source recorded for this caller and forgets the caller; StartStopLooping and
    /// Continuous groups also clear isPlaying, so Update stops restarting them. An unknown or null
    /// caller changes only the volume modifier.
    /// </summary>
    public void Stop(GameObject caller) {
        if (caller != null) {
            SoundCaller soundCaller = callers.FirstOrDefault(c => c.instanceID == caller.GetInstanceID());
            if (soundCaller != null) {
                if (groupType == SoundGroupType.StartStopLooping || groupType == SoundGroupType.Continuous)
                {
                    isPlaying = false;
                }
                if (sources[soundCaller.index] == null) return;
                sources[soundCaller.index].Stop();
                if (singleLoopingPreload && alreadyLoaded && UnloadedSound(sources[soundCaller.index].clip.name))
                {
                    sources[soundCaller.index].clip.UnloadAudioData();
                    alreadyLoaded = false;
                }
                callers.Remove(soundCaller);
            }
        }
        currentVolumeModifier = -1;
    }

    /// <summary>
    /// Stops every source but leaves isPlaying, callers and load counts unchanged.
    /// </summary>
    public void StopAll() {
        foreach (AudioSource source in sources) {
            source.Stop();
        }
    }
}
