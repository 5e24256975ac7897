/*
 * Shows the current user's name, refreshing on Start and on each enable. The text falls back to a
 * component on the same object, and nothing is written when that text or the user is null.
 */
using UnityEngine;
using TMPro;
public class PlayerNameWidget : MonoBehaviour
{
    public TextMeshProUGUI text;

    StateUser player;

    void Start()
    {
        UpdateName();
    }

    void OnEnable()
    {
        UpdateName();
    }

    public void UpdateName()
    {
        if (text == null)
            text = this.GetComponent<TextMeshProUGUI>();

        player = AppStateManager.Instance.GetUser();

        if (text != null && player != null)
        {
            text.text = player.name;
        }
    }
}
