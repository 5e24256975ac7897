/*
 * Per-entry settings read elsewhere; saveThisObject makes DummiesHolder park the entry rather than
 * destroy it.
 */
using UnityEngine;

[System.Serializable]
public class ForDummies : MonoBehaviour
{
    [TextArea]
    public string someText;
    public float stopAfter = 0;

    public bool isGrapple = false;

    public bool saveThisObject = false;

    public bool waitForPause = false;
}
