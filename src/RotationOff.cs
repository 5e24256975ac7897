/*
 * Resets the object's world rotation to identity every frame, cancelling any inherited or applied
 * rotation.
 */
using UnityEngine;

public class RotationOff : MonoBehaviour
{
    Quaternion rot = new Quaternion(0, 0, 0, 1);

    void Update()
    {
        transform.rotation = rot;
    }
}
