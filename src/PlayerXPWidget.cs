/*
 * Writes the current user's XP points through xpFormat, so 250 shows as "250 XP" with the default
 * format. It refreshes on Start and on each enable, and the text falls back to the same object's
 * component.
 */
using UnityEngine;
using TMPro;

public class PlayerXPWidget : MonoBehaviour
{
    public TextMeshProUGUI text;
    public string xpFormat = "{0} XP";
    StateUser player;

    void Start()
    {
        UpdateXP();
    }

    void OnEnable()
    {
        UpdateXP();
    }

    public void UpdateXP()
    {
        if (text == null)
            text = this.GetComponent<TextMeshProUGUI>();

        player = AppStateManager.Instance.GetUser();

        if (text != null && player != null)
        {
            text.text = string.Format(xpFormat, player.xpPoints);
        }
    }

}
