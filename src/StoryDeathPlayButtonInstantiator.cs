/*
 * Handles the death panel play button: "play" restarts the level through the panel, and every
 * other action is ignored.
 */
using UnityEngine;

public class StoryDeathPlayButtonInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public DeathPanel panel;


    public override void OnAction(string button)
    {
        switch (button)
        {
            case "play":
                panel.RestartLevel();
                break;
            
        }
    }
}
