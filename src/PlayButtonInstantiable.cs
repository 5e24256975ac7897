/*
 * Play button widget; OnPlay sends the "play" action to its instantiator.
 */
using UnityEngine;

public class PlayButtonInstantiable : InstantiableUIWidget
{
    public void OnPlay()
    {
        instantiator.OnAction("play");
    }
}
