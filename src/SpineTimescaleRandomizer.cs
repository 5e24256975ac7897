/*
 * Gives a SkeletonAnimation and/or a SkeletonGraphic on this object a random timescale between min
 * and max, once, at Start. Each component present gets its own random draw.
 */
using Spine.Unity;
using UnityEngine;

public class SpineTimescaleRandomizer : MonoBehaviour
{
    public float min = 0.9f;
    public float max = 1.1f;
    // Start is called before the first frame update
    void Start()
    {
        SkeletonAnimation sa = this.GetComponent<SkeletonAnimation>();
        if (sa != null)
        {
            // Random.Range with float arguments can return any value from min to max, and both
            // ends are included.
            sa.timeScale = UnityEngine.Random.Range(min, max);
        }

        SkeletonGraphic sg = this.GetComponent<SkeletonGraphic>();
        if (sg != null)
        {
            sg.timeScale = UnityEngine.Random.Range(min, max);
        }
    }

}
