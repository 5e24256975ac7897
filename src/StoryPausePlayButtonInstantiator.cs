/*
 * Handles the pause panel play button: "play" unpauses the level and goes back one route through
 * the panel, and every other action is ignored.
 */
using UnityEngine;

public class StoryPausePlayButtonInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public PausePanel panel;


    public override void OnAction(string button)
    {
        switch (button)
        {
            case "play":
                panel.UnpauseLevelAndGoBackOneRoute();
                break;

        }
    }
}
