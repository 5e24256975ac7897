/// <summary>
/// Item kinds. Its only member is Undefined, with value 0.
/// </summary>
public enum StateItemType
{
    Undefined
}
