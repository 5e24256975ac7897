/// <summary>
/// A sound event of a replay.
/// </summary>
public struct ActionSoundFrame
{
    public float t;
    /// <summary>
    /// An ACTIONSOUNDSTATE value.
    /// </summary>
    public byte s;
}
