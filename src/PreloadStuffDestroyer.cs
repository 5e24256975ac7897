/*
 * Asks MainPanel to hide its preload content as soon as this object wakes.
 */
using UnityEngine;

public class PreloadStuffDestroyer : MonoBehaviour {
    void Awake()
    {
        MainPanel.HidePreloadStuff();
    }
}
