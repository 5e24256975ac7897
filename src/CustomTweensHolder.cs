/*
 * Serializable holders for a GameObject reference, and a subclass that adds a float and two flags.
 */
using UnityEngine;
[System.Serializable]
public class CustomTweensHolder
{
    public GameObject customTweens;
}
    [System.Serializable]
    public class CustomClickHolder : CustomTweensHolder
    {
        public float overrideTime;
        public bool useUpEvent;
        public bool overrideAnimDuration=true;
    }
