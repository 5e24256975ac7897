/*
 * Creates the main menu's text button widget under this transform, giving it the text field as its
 * parameter. Its "play" action becomes a call to the MainPanel's StoryButtonPresed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainGloveTextButtonInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public MainPanel panel;
    public string text;

    protected override void Instantiate()
    {
        // The copy is parented to this transform, so it sits inside the instantiator's layout.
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
                panel.StoryButtonPresed();
                break;
        }
    }
}
