/// <summary>
/// Data that can hand out a copy of itself, so a controller can keep the previous state.
/// </summary>
public interface IDataStructure<T>
{
    T GetDataStructure();
}
