/*
 * Handles the death panel header: "close" calls the panel's GoToLevelSelect, and every other
 * action is ignored.
 */
using UnityEngine;

public class StoryDeathHeaderInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public DeathPanel panel;

    public override void OnAction(string button)
    {
        switch (button)
        {
            case "close":
                panel.GoToLevelSelect();
                break;

        }
    }
}
