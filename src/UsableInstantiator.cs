/*
 * Spawns unparented copies of each prefab at the prefab's stored position and rotation on Start.
 * Every Use destroys the previous copies and spawns fresh ones. UnUse does nothing and returns
 * false.
 */
using System.Collections.Generic;
using UnityEngine;

public class UsableInstantiator : MonoBehaviour, IUsable
{
    public GameObject[] objects;
    List<GameObject> instantiated;

    void Start()
    {
        instantiated = new List<GameObject>();
        InstantiateObjects();
    }

    void InstantiateObjects()
    {
        // This needs the list that Start creates.
        ClearOld();

        foreach (var item in objects)
        {
            instantiated.Add(Object.Instantiate(item, item.transform.position, item.transform.rotation, null));
        }
    }

    void ClearOld()
    {
        foreach (var item in instantiated)
        {
            // Copies already destroyed elsewhere compare equal to null in Unity and are skipped.
            if(item != null)
                Object.Destroy(item);
        }
        instantiated.Clear();
    }

    public bool Use(GameObject caller)
    {
        InstantiateObjects();
        return true;
    }

    public bool UnUse(GameObject caller)
    {
        return false;
    }
}
