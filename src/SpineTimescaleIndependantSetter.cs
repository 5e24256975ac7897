using Spine.Unity;
using UnityEngine;

/// <summary>
/// Sets the timescale independence flag on a SkeletonAnimation once, at Start.
/// </summary>
public class SpineTimescaleIndependantSetter : MonoBehaviour
{
    public bool setTimeIndependant = true;
    // Start is called before the first frame update
    void Start()
    {
        SkeletonAnimation sa = this.GetComponent<SkeletonAnimation>();
        // Objects without a SkeletonAnimation are left unchanged.
        if(sa != null)
        {
            sa.timeScaleIndependent = setTimeIndependant;
        }
    }

}
