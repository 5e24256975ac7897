/// <summary>
/// Control events of a recorded run. Replays store them as bytes, so the order must not change.
/// </summary>
public enum ACTIONCONTROLSTATE
{
    GrappleStart,
    GrappleRelease,
    SpawnShooriken,
    CoinPickup,
    CheckpointActivated,
    Won
}
