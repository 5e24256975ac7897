/*
 * Shows the user's level as a two-digit number, or the following level when nextLevel is set. It
 * refreshes on Start and on each enable.
 */
using UnityEngine;
using TMPro;

public class PlayerLevelWidget : MonoBehaviour
{
    public TextMeshProUGUI text;
    public bool nextLevel = false;

    StateUser player;

    void Start()
    {
        UpdateLevel();

    }

    void OnEnable()
    {
        UpdateLevel();
    }

    public void UpdateLevel()
    {
        // Falls back to a text component on the same object; nothing is written if neither that
        // nor the user exists.
        if (text == null)
            text = this.GetComponent<TextMeshProUGUI>();

        player = AppStateManager.Instance.GetUser();
        
        if (text != null && player != null)
        {
            // An xpLevel of 0 is shown as level 1, with level 2 as the next level; otherwise the
            // stored level is used, plus one for the next level.
            if (player.xpLevel == 0)
            {
                if (nextLevel)
                {
                    SetText(2);
                }
                else
                {
                    SetText(1);
                }
            }
            else
            {
                //Normal way
                if (nextLevel)
                {
                    SetText(player.xpLevel + 1);
                }
                else
                {
                    SetText(player.xpLevel);
                }
            }
        }
                 
    }

    private void SetText(int t)
    {

        // The "00" format pads to at least two digits: 5 becomes "05", 12 stays "12" and 123 stays
        // "123".
        text.text = string.Format("{0:00}", t);
    }

}
