/*
 * Plays the first particle system under the parent when a player or opponent enters the trigger;
 * each object fires it only once, since the triggered list is never cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarrotExplosion : MonoBehaviour
{
    List<GameObject> triggeredList = new List<GameObject>();
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == TAGS.PLAYER || other.tag == TAGS.OPPONENT)
        {
            if (!triggeredList.Contains(other.gameObject))
            {
                if (transform.parent.GetComponentInChildren<ParticleSystem>())
                {
                    transform.parent.GetComponentInChildren<ParticleSystem>().Play();
                }
				triggeredList.Add(other.gameObject);
            }

        }
    }

    

}
