/*
 * Hides and restores slot attachments on the SkeletonGraphic of this object. Start records each
 * slot's attachment by slot index, and ShowAll puts them back using the same index. This relies on
 * the slot count and order staying as they were at Start. If ShowAll runs before Start, the list
 * is empty and indexing it fails.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class SpineAttachmentController : MonoBehaviour
{
    /// <summary>
    /// Holds one attachment per skeleton slot, in slot order, as captured at Start.
    /// </summary>
    List<Spine.Attachment> attachementList = new List<Spine.Attachment>();
    
    void Start()
    {
        SkeletonGraphic sg = GetComponent<SkeletonGraphic>();
        Skeleton sk = sg.Skeleton;

        for (int i = 0; i < sk.slots.Count; i++)
        {
            Spine.Slot s = sk.slots.Items[i];
            attachementList.Add(s.attachment);
        }
    }

    public void HideEverythingExcept(string slotName)
    {
        SkeletonGraphic sg = GetComponent<SkeletonGraphic>();
        Skeleton sk = sg.Skeleton;

        for (int i = 0; i < sk.slots.Count; i++)
        {
            Spine.Slot s = sk.slots.Items[i];
            // Slot names are compared exactly. If no slot has this name, every slot is cleared.
            if (s.data.name != slotName)
                s.attachment = null;
        }
    }    
    
    public void HideOnly(string slotName)
    {
        SkeletonGraphic sg = GetComponent<SkeletonGraphic>();
        Skeleton sk = sg.Skeleton;

        for (int i = 0; i < sk.slots.Count; i++)
        {
            Spine.Slot s = sk.slots.Items[i];
            // Clears every slot that has this name and leaves the others as they are.
            if (s.data.name == slotName)
                s.attachment = null;
        }
    }

    public void ShowAll()
    {
        SkeletonGraphic sg = GetComponent<SkeletonGraphic>();
        Skeleton sk = sg.Skeleton;

        for (int i = 0; i < sk.slots.Count; i++)
        {
            Spine.Slot s = sk.slots.Items[i];
            // Restores the Start snapshot, which also undoes any attachment changes made by
            // animations since then.
            s.attachment = attachementList[i];
        }
    }
}
