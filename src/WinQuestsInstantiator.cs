/*
 * Instantiator for the win panel's quests widget; its OnAction has no cases, so every action is
 * ignored.
 */
using UnityEngine;

public class WinQuestsInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public WinPanel panel;

    public override void OnAction(string button)
    {
        switch (button)
        {
        }
    }
}
