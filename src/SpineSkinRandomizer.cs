/*
 * Puts a random skin on the Spine component of its object, on Start and on each enable. It tries a
 * SkeletonGraphicMultiObject, then a SkeletonGraphic, then a SkeletonAnimation, skins only the
 * first one found, and logs an error when none is present.
 */
using System.Linq;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;
using Random = UnityEngine.Random;

public class SpineSkinRandomizer : MonoBehaviour
{
    void Start()
    {
        SetRandomSkin();
    }

    /// <summary>
    /// OnEnable runs before Start on first activation, so the first appearance rolls a skin twice.
    /// </summary>
    void OnEnable()
    {
        SetRandomSkin();
    }
    public void SetRandomSkin()
    {
        SkeletonGraphicMultiObject skeletonGraphicMulti = GetComponent<SkeletonGraphicMultiObject>();
        if ( skeletonGraphicMulti != null ) {
            ExposedList<Skin> skins = skeletonGraphicMulti.SkeletonDataAsset.GetSkeletonData( true ).Skins;
            Skin mySkin = GetRandomSkin( skins );
            string name = mySkin.name;
            skeletonGraphicMulti.Skeleton.SetSkin( mySkin );
            // SetSlotsToSetupPose resets the attachments to those of the new skin, and Apply then
            // poses the skeleton with the current animation again.
            skeletonGraphicMulti.Skeleton.SetSlotsToSetupPose();
            skeletonGraphicMulti.AnimationState.Apply( skeletonGraphicMulti.Skeleton );
            return;
        }

        SkeletonGraphic skeletonGraphic = GetComponent<SkeletonGraphic>();
        if ( skeletonGraphic != null ) {
            ExposedList<Skin> skins = skeletonGraphic.SkeletonDataAsset.GetSkeletonData( true ).Skins;
            Skin mySkin = GetRandomSkin( skins );
            string name = mySkin.name;
            skeletonGraphic.Skeleton.SetSkin( mySkin );
            skeletonGraphic.Skeleton.SetSlotsToSetupPose();
            skeletonGraphic.AnimationState.Apply( skeletonGraphic.Skeleton );
            return;
        }

        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (skeletonAnimation != null)
        {
            ExposedList<Skin> skins = skeletonAnimation.SkeletonDataAsset.GetSkeletonData(true).Skins;
            Skin mySkin = GetRandomSkin(skins);
            string name = mySkin.name;
            skeletonAnimation.Skeleton.SetSkin(mySkin);
            skeletonAnimation.Skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            return;
        }

        Debug.LogError("Missing SkeletongGraphic/Multi component for SpineSkinRandomizer on object:" + gameObject.name);

    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so with more than one skin index 0 is
    /// never picked: 4 skins give index 1, 2 or 3. Index 0 is used only when it is the sole skin.
    /// </summary>
    private Skin GetRandomSkin( ExposedList<Skin> sl )
    {
        if ( sl.Count > 1 ) {
            return sl.Items[ Random.Range( 1, sl.Count ) ];
        } else {
            return sl.Items[ 0 ];
        }
    }
}
