/*
 * Switches this Canvas's sortingOrder between its starting value and that value plus one whenever
 * one of five UI events arrives.
 */
using UnityEngine;

public class CanvasOrderListener : MonoBehaviour
{
    private Canvas myCanvas;
    private int myDefaultOrder;
    
    void Awake()
    {
        myCanvas = GetComponent<Canvas>();
        // Read in Awake, before any event can arrive, so the toggle always works from the
        // inspector value.
        myDefaultOrder = myCanvas.sortingOrder;
    }
    void OnEnable()
    {
        if (!Application.isPlaying)
            return;
        
        UIRoot.AddUIListener(UIEvents);
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
            return;
        
        UIRoot.RemoveUIListener(UIEvents);
    }

    void UIEvents(object sender, UIEvent e)
    {
        switch (e.eventType)
        {
            case UIEvent.Type.SetControlsButtonEnabled:
            case UIEvent.Type.SetCanvasModeScreenSpace:
            case UIEvent.Type.TransitionFadeIn:
            case UIEvent.Type.TransitionFadeOut:
            case UIEvent.Type.RefreshCanvasSorting:
            {
                // Each event flips the order, so an even number of events brings it back to the
                // default; for example, a default of 5 goes 5, 6, 5.
                if (myCanvas.sortingOrder == myDefaultOrder)
                    myCanvas.sortingOrder = myDefaultOrder + 1;
                else
                    myCanvas.sortingOrder = myDefaultOrder;
            }

                break;
        }
    }
}
