using UnityEngine;

/// <summary>
/// Marks the loot box overlay panel, whose canvas keeps its own sorting order in UIRoot.
/// </summary>
public class LootboxOverlay : MonoBehaviour
{
}
