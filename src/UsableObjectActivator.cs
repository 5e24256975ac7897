/*
 * Shows at most one object from objectsArray at a time, starting with currentObject, and steps to
 * the next one on each Use.
 */
using UnityEngine;

public class UsableObjectActivator : MonoBehaviour, IUsable
{
    public GameObject[] objectsArray;
    public int currentObject;
    void Start()
    {
        ActivateObject(currentObject);
    }

    private void ActivateObject(int index)
    {
        foreach(GameObject obj in objectsArray)
        {
            if(obj != null)
            {
                obj.SetActive(false);
            }
        }

        // An index past the end leaves every object hidden.
        if (objectsArray.Length > index && 
            objectsArray[index] != null)
        {
            objectsArray[index].SetActive(true);
        }
    }

    public bool Use(GameObject caller)
    {
        // Example with three objects: index 2 wraps to 0.
        currentObject = (currentObject + 1) % objectsArray.Length;
        ActivateObject(currentObject);
        return true;
    }

    public bool UnUse(GameObject caller)
    {
        return false;
    }
}
