/*
 * Renders one trophy card from a TrophyAchievement: it fills the title, subtitle and description
 * text, then chooses the title color and the Spine animation from the trophy's completion state
 * and rarity. Unfinished trophies get a transparent white title and show preCompleted text instead
 * of the description.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrophyEntry : MonoBehaviour
{
    public SpineAnimationListTrophies spineController;
    public TextMeshProUGUI title;
    public TextMeshProUGUI subtitle;
    public TextMeshProUGUI description;

    public void InitTrophy(TrophyAchievement trophy)
    {
        title.text = trophy.title;
        subtitle.text = trophy.subtitle;
        description.text = trophy.description;
        // Completion is checked before rarity, so an unfinished trophy looks the same whatever its
        // rarity.
        if (!trophy.completed)
        {
            title.color = Colors.GetColor(RabbitColors.TransparentWhite);
            spineController.PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy.Unfinished);
            description.text = trophy.preCompleted;
        }

        else
        {
            // A rarity with no case here keeps the title's current color and starts no animation.
            switch (trophy.rarity)
            {
                case AchievementRarity.Common:
                    title.color = Colors.GetColor(RabbitColors.Yellow);
                    spineController.PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy.FinishedCommon);
                    break;
                case AchievementRarity.Rare:
                    title.color = Colors.GetColor(RabbitColors.Blue);
                    spineController.PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy.FinishedRare);
                    break;
                case AchievementRarity.Epic:
                    title.color = Colors.GetColor(RabbitColors.PurpleTweaked);
                    spineController.PlayAnim(SpineAnimationListTrophies.SpineAnimationTrophy.FinishedEpic);
                    break;
                default:
                    break;
            }

        }
    }
}
