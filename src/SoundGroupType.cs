/// <summary>
/// PlayOnce is 0, so an unset field of this type means PlayOnce. Reordering members changes the
/// numbers stored for them.
/// </summary>
public enum SoundGroupType
{
    /// <summary>
    /// These sounds play ONCE and can have multiple sonudinstances
    /// </summary>
	PlayOnce,

    /// <summary>
    /// CONTINUOUS sounds are 'music, looping sounds, etc...' They can be unique for each sound type.
    /// A single or multiple sounds of this type can be playing at once with including the same sound overlapping multiple times.
    /// EXAMPLES: music, wall slide, electricity
    /// </summary>
    Continuous,

    /// <summary>
    /// These sounds can start, stop, or start and stop. Per instance.
    /// </summary>
    StartStop,

    /// <summary>
    /// Similar to start stop, but is continuous and proceeds until stopped. Can not play again
    /// until it has been stopped.
    /// </summary>
    StartStopLooping,

    /// <summary>
    /// Same as continuous, but used for arena sounds.
    /// </summary>
    ArenaContinuous
}
