/*
 * On use, deactivates every non-null listed object and reports success; un-use does nothing and
 * reports false.
 */
using UnityEngine;

public class DisableObjectsOnUse : MonoBehaviour, IUsable
{

    public GameObject[] objectsArray;

    public bool Use(GameObject caller)
    {
        foreach (GameObject go in objectsArray)
        {
            if(go != null)
                go.SetActive(false);
        }

        return true;
    }

    public bool UnUse(GameObject caller)
    {
        return false;
    }
}
