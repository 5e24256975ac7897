/*
 * Destroys the object once it reaches or passes any limit on either axis.
 */
using UnityEngine;

public class PositionDestroy : MonoBehaviour
{
    public Vector2 maxLimit = Vector2.positiveInfinity;
    public Vector2 minLimit = Vector2.negativeInfinity;

    void Update()
    {
        Vector2 pos = transform.position;
        // The limits are inclusive: with maxLimit.x set to 10, x equal to 10 already destroys the
        // object.
        if(pos.x >= maxLimit.x || pos.y >= maxLimit.y || pos.x <= minLimit.x || pos.y <= minLimit.y)
        {
            Destroy(gameObject);
        }
    }
}
