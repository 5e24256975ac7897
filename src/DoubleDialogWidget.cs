using UnityEngine;

/// <summary>
/// Two exclusive dialogs in one place, such as "loading" and "failed".
/// </summary>
public class DoubleDialogWidget : MonoBehaviour
{
    public GameObject first;
    public GameObject second;

    public void ShowFirst()
    {
        first.SetActive(true);
        second.SetActive(false);
    }

    public void ShowSecond()
    {
        first.SetActive(false);
        second.SetActive(true);
    }

    public void HideAll()
    {
        first.SetActive(false);
        second.SetActive(false);
    }

    public bool GetShowingSecond()
    {
        return second.activeSelf;
    }
}
