/*
 * On Start, sets the stored selected skin ID as the SkeletonAnimation's initial skin and
 * reinitializes it so the skin takes effect.
 */
using Spine.Unity;
using UnityEngine;

public class SkinSetter : MonoBehaviour
{
    void Start()
    {
        SkeletonAnimation anim = GetComponent<SkeletonAnimation>();
        anim.initialSkinName = Data.GetSelectedSkinID();
        anim.Initialize(true);
    }
}
