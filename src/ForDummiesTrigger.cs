/*
 * Holds a trigger's hint text and optional stop delay settings.
 */
using UnityEngine;

public class ForDummiesTrigger : MonoBehaviour
{
    public bool useStopAfter = false;

    [TextArea]
    public string textWhenHit = "Release the grapple";

    public float stopAfter = 0.1f;

}
