/*
 * One row in the recordings list. SetIndex stores the run's position and shows it one-based. The
 * Watch and Save buttons pass that position to parentWidget, and Save also passes the name field's
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GhostRecordingWidgetEntry : MonoBehaviour
{
    private int index;

    public GhostRecorderWidget parentWidget;
    public Text indexText;
    public InputField field;

    public void SetIndex(int inIndex)
    {
        index = inIndex;
        indexText.text = (index + 1).ToString();
    }

    public void OnWatch()
    {
        parentWidget.OnWatch(index);
    }

    public void OnSave()
    {
        parentWidget.OnSave(index, field.text);
    }

    public void OnDelete()
    {
        Destroy(gameObject);
    }
}
