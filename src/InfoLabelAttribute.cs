using UnityEngine;

/// <summary>
/// Help text shown above a field in the inspector.
/// </summary>
public class InfoLabelAttribute : PropertyAttribute
{
    public string text;

    public InfoLabelAttribute(string text)
    {
        this.text = text;
    }
}
