/*
 * Restart button widget; OnRestart sends the "restart" action to its instantiator.
 */
using UnityEngine;

public class RestartButtonInstantiable: InstantiableUIWidget
{
    public void OnRestart()
    {
        instantiator.OnAction("restart");
    }
}
