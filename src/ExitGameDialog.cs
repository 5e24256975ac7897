/*
 * Confirms quitting the game. Exit calls Application.Quit; cancel or Escape returns to the
 * previous route unless UI input is disabled.
 */
using UnityEngine;

public class ExitGameDialog : UIPanelBase
{
    public void OnExitGameClick()
    {
        Debug.Log("Exiting game");
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }

    public void OnCancelClick()
    {
        GoBackOneRoute();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            // Escape is ignored while UI input is disabled, even when CanProcessEscape allows it.
            if (InputManager.uiInputDisabled)
                return;
            OnCancelClick();
        }
    }
}
