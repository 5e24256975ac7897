/// <summary>
/// A control event of a replay; x and y are stored only when p is true.
/// </summary>
public struct ActionControlFrame
{
    public float t;
    public float x;
    public float y;
    /// <summary>
    /// An ACTIONCONTROLSTATE value.
    /// </summary>
    public byte s;
    public bool p;
}
