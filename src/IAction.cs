using UnityEngine;

/// <summary>
/// An action run when an achievement fires; caller is the achievement's GameObject.
/// </summary>
public interface IAction
{
    void Do(GameObject caller);
}
