/*
 * Instantiator for the level select header; its OnAction accepts "close" but does nothing with it
 * or with any other action.
 */
using UnityEngine;

public class LevelSelectHeaderInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public LevelSelectPanelNew panel;

    public override void OnAction(string button)
    {
        switch (button)
        {
            case "close":
                break;

        }
    }
}
