public enum NetworkEventType
{
    /// <summary>
    /// No network event type is defined yet, so every event reads as Undefined.
    /// </summary>
    Undefined
}
