/// <summary>
/// A full player sample followed by the samples packed against it: ts are hundredths of a second
/// after t, xs and ys hundredths of a unit from x and y, ss state bytes like s. The four arrays
/// share one length. A struct, so arrays of it can be filled element by element.
/// </summary>
public struct ActionKeyFrame
{
    public float t;
    public float x;
    public float y;
    public float vx;
    public float vy;
    /// <summary>
    /// Player state times 2, plus 1 when facing left.
    /// </summary>
    public byte s;
    public ushort[] ts;
    public short[] xs;
    public short[] ys;
    public byte[] ss;
}
