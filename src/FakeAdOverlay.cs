using UnityEngine;

/// <summary>
/// Marks the fake ad overlay panel, whose canvas keeps its own sorting order in UIRoot.
/// </summary>
public class FakeAdOverlay : MonoBehaviour
{
}
