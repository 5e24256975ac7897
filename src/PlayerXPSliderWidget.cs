/*
 * Fills a slider with the user's progress through the current XP tier, refreshing on Start and on
 * each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerXPSliderWidget : MonoBehaviour
{
    public Slider slider;

    StateUser player;

    void Start()
    {
        UpdateSlider();
    }

    void OnEnable()
    {
        UpdateSlider();
    }

    public void UpdateSlider()
    {
        if (slider == null)
            slider = this.GetComponent<Slider>();

        player = AppStateManager.Instance.GetUser();

        if (slider != null && player != null)
        {
            StateUser.UserExperienceInfo info = player.GetTierInfo();

            // With no tier info, a default tier covering 0–999 at level 1 is used.
            if(info == null)
            {
                info = new StateUser.UserExperienceInfo
                {
                    low = 0,
                    high = 999,
                    level = 1
                };
            }

            // Progress is the XP above the tier's low end divided by the inclusive tier width. For
            // example, low 0, high 999 and 250 XP gives 250 / 1000 = 0.25. The value is a
            // fraction, so it maps to the bar proportionally only when the slider's range is 0 to
            // 1.
            float xpRelative = player.xpPoints - info.low;
            float tierWidth = info.high - info.low + 1;
            slider.value = xpRelative / tierWidth;
        }
    }
}
