/*
 * Shows how much XP the user still needs to pass the current tier, using xpFormat, and refreshes
 * on Start and on each enable.
 */
using UnityEngine;
using TMPro;

public class PlayerMissingXPWidget : MonoBehaviour
{
    public TextMeshProUGUI text;
    public string xpFormat = "{0} XP";
    StateUser player;

    void Start()
    {
        UpdateMissingXP();
    }

    void OnEnable()
    {
        UpdateMissingXP();
    }

    public void UpdateMissingXP()
    {
        if (text == null)
            text = this.GetComponent<TextMeshProUGUI>();

        player = AppStateManager.Instance.GetUser();

        if (text != null && player != null)
        {
            StateUser.UserExperienceInfo info = player.GetTierInfo();
            // With no tier info, a default tier covering 0–999 at level 1 is used.
            if (info == null)
            {
                info = new StateUser.UserExperienceInfo
                {
                    low = 0,
                    high = 999,
                    level = 1
                };
            }

            // The remainder is the tier's inclusive top plus one, minus the user's XP. For
            // example, high 999 with 250 XP gives 750.
            text.text = string.Format(xpFormat, info.high + 1 - player.xpPoints);
        }     
    }

}
