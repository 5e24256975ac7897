using UnityEngine;

/// <summary>
/// An entry of the debug Drawer: created from a template under a parent, updated each frame.
/// </summary>
public interface IDebugDrawerElement
{
    void Create(GameObject go, GameObject parent);
    void Update();
    void Destroy();
    bool isUI();
}
