/*
 * Handles actions for the level info quests widget: "close" calls the panel's GoToLevelSelect with
 * false, and every other action is ignored.
 */
using UnityEngine;

public class LevelInfoQuestsInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public LevelInfoPanelNew panel;

    public override void OnAction(string button)
    {
        switch (button)
        {
            case "close":
                panel.GoToLevelSelect(false);
                break;

        }
    }
}
