/// <summary>
/// A widget that shows one of its options; false and true pick options 0 and 1.
/// </summary>
public interface ISingleActivate
{
    void ActivateOption(int index);
    void ActivateOption(bool inValue);
}
