using UnityEngine;

/// <summary>
/// Shows a skin list as a reorderable list whose entries are named by elementNameProperty.
/// </summary>
public class ReorderableSkinListAttribute : PropertyAttribute
{
    public string elementNameProperty;
}
