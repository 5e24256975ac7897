/*
 * Creates a text button widget for the alternate death panel under this transform, passing the
 * text field as its parameter. Its "play" action is accepted but does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoryDeathAlternateGloveTextButtonInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public DeathPanelAlternate panel;
    public string text;

    protected override void Instantiate()
    {
        myWidget = Instantiate(UIWidget, transform);

        IInstantiableUIWidget iiuw = myWidget.GetComponent<IInstantiableUIWidget>();

        // The prefab must carry an IInstantiableUIWidget component, or this call fails on a null
        // reference.
        iiuw.SetInstantiator(this, text);

    }


    public override void OnAction(string button)
    {
        switch (button)
        {
            case "play":
                break;
        }
    }
}
