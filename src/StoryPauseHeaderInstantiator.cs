/*
 * Handles the pause panel header: "close" calls the panel's GoToLevelInfo, and every other action
 * is ignored.
 */
using UnityEngine;

public class StoryPauseHeaderInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public PausePanel panel;

    public override void OnAction(string button)
    {
        switch (button)
        {
            case "close":
                panel.GoToLevelInfo();
                break;

        }
    }
}
