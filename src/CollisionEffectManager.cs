/*
 * Spawns an effect prefab at the first contact point when the contact normal's angle falls inside
 * the configured degree range.
 */
using UnityEngine;

public class CollisionEffectManager : MonoBehaviour
{
    public GameObject collisionObject;
    public Vector2 minMaxAngle;

    void OnCollisionEnter2D(Collision2D coll)
    {
        if(collisionObject != null && coll.contacts.Length > 0)
        {
            // Signed angle of the normal from +x, in -180..180; for normal (0,-1) it gives 90 * -1
            // = -90, which the range test below maps to 270.
            float collisionAngle = Vector2.Angle(new Vector2(1, 0), coll.contacts[0].normal) * Mathf.Sign(coll.contacts[0].normal.y);

            if ((collisionAngle + 360) % 360 <= minMaxAngle.y && (collisionAngle + 360) % 360 >= minMaxAngle.x)
            {
                GameObject go = Instantiate(collisionObject, coll.contacts[0].point, Quaternion.identity);

                go.transform.Rotate(0, 0, collisionAngle);
                go.transform.localScale = collisionObject.transform.localScale;
            }


        }
    }

}
