using UnityEngine;

/// <summary>
/// A split trigger in a level; the player records the level time when it passes one.
/// </summary>
public class TimeSplit : MonoBehaviour
{
    public int id;
}
