/*
 * Exposes a public method that destroys this object's game object when called.
 */
using UnityEngine;

public class Toucher : MonoBehaviour {
    public void Destro()
    {
        Destroy(gameObject);
    }
}
