/// <summary>
/// Sound events of a recorded run. Replays store them as bytes, so the order must not change.
/// </summary>
public enum ACTIONSOUNDSTATE
{
    Jump,
    Landing,
    Dying,
    Yaay
}
