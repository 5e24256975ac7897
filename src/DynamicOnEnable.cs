/*
 * Makes an attached Rigidbody2D dynamic while this component is enabled and kinematic while
 * disabled; without one it does nothing.
 */
using UnityEngine;

public class DynamicOnEnable : MonoBehaviour
{
    void OnEnable()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.isKinematic = false;
        }
    }

    void OnDisable()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.isKinematic = true;
        }
    }
}
