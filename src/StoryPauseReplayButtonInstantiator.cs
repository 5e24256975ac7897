/*
 * Handles the pause panel replay button: "restart" restarts the level through the panel, and every
 * other action is ignored.
 */
using UnityEngine;

public class StoryPauseReplayButtonInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public PausePanel panel;


    public override void OnAction(string button)
    {
        switch (button)
        {
            case "restart":
                panel.RestartLevel();
                break;
        }
    }
}
