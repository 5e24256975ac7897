using UnityEngine;

/// <summary>
/// Something a button, checkpoint or trigger can use and unuse; caller is the object that does it.
/// </summary>
public interface IUsable
{
    bool Use(GameObject caller);
    bool UnUse(GameObject caller);
}
