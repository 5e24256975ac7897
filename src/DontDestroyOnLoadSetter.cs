/*
 * Marks this GameObject DontDestroyOnLoad in Awake, so it survives scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoadSetter : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
