/*
 * Edit-mode helper that reads skin names from the SkeletonAnimator under the object tagged Player
 * and pushes them into GlobalSettings, optionally leaving out the first skin. With test set, Start
 * locks and then unlocks every skin and prints each configured skin's lock state.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

[ExecuteInEditMode]
public class SkinUtil : MonoBehaviour
{
    public bool test;
    public bool skipFirstSpineSkin = true; //skip the default skin....

    void Start()
    {
        if (test)
        {
            Data.LockAllSkins();
            Data.UnLockAllSkins();

            foreach (var s in SingletonBase<GlobalSettings>.Instance.GetSkinDataList())
            {
                print("skinID:" + s.spineID + "  locked:" + Data.GetSkinLocked(s.spineID));
            }

            print("skinID:A  locked:" + Data.GetSkinLocked("A"));
        }

        if (Application.isPlaying)
        {
            return;
        }
    }

    public List<string> GetSkinNames()
    {
        // Returns null when there is no Player object or no animator, and
        // SetSkinListInGlobalSettings passes that null on.
        if (GameObject.FindGameObjectWithTag("Player") == null)
        {
            return null;
        }

        SkeletonAnimator skeleton = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<SkeletonAnimator>();

        if (skeleton == null)
        {
            Debug.LogError("No SkeletonAnimator found to set skin for.");
            return null;
        }

        List<string> skinNames = new List<string>();

        var count = 0;
        foreach (Spine.Skin skin in skeleton.skeletonDataAsset.GetSkeletonData(false).skins)
        {
            // The counter tracks position, so only index 0 is skipped. For example, skins default,
            // A and B yield A and B.
            if (skipFirstSpineSkin && count == 0)
            {
                count++;
                continue;
            }

            count++;
            skinNames.Add(skin.name);
        }

        return skinNames;
    }

    public void SetSkinListInGlobalSettings()
    {
        SingletonBase<GlobalSettings>.Instance.SetSkinNames(GetSkinNames());
    }
}
