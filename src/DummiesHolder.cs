/*
 * Manages a queue of ForDummies children ordered by sibling position. SetupList must run first: it
 * destroys inactive entries, hides sprites and creates the save holder that Destroy and Reset rely
 * on. GetNextForDummies reveals the first active entry at sibling index 0; Destroy either parks it
 * under the save holder or destroys it, and Reset reactivates listed objects and restores parked
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class DummiesHolder : MonoBehaviour
{
    GameObject saveList;

    public List<GameObject> forReseting = new List<GameObject>();

    public void SetupList()
    {
        foreach (ForDummies forDummies in GetComponentsInChildren<ForDummies>(true))
        {
            if (!forDummies.gameObject.activeSelf)
            {
                Destroy(forDummies.gameObject);
            }
            else
            {
                forDummies.GetComponentInChildren<SpriteRenderer>(true).enabled = false;
            }
            
        }

        saveList = new GameObject("_DummiesHolderSave");
        
    }

    public void Destroy(ForDummies forDummies)
    {
        if (forDummies.saveThisObject)
        {
            forDummies.transform.SetParent(saveList.transform, true);
            forDummies.GetComponentInChildren<SpriteRenderer>().enabled = false;
        }
        else
        {
            Destroy(forDummies.gameObject);
        }
    }

    public void Reset()
    {
        foreach (GameObject gObj in forReseting)
        {
            gObj.SetActive(true);
        }

        while (saveList.transform.childCount > 0)
        {
            // Taking the last child and moving it to the front returns parked entries in their
            // parking order, ahead of the remaining children; parked A, B, C come back as A, B, C.
            var child = saveList.transform.GetChild(saveList.transform.childCount - 1);
            child.SetParent(transform, true);
            child.SetAsFirstSibling();
        }
    }


    public ForDummies GetNextForDummies()
    {
        foreach (ForDummies forDummies in GetComponentsInChildren<ForDummies>())
        {
            if (forDummies.transform.GetSiblingIndex() == 0)
            {
                forDummies.GetComponentInChildren<SpriteRenderer>(true).enabled = true;
                return forDummies.GetComponent<ForDummies>();
            }
        }

        return null;
    }
}
