/*
 * Scales the velocity of any rigidbody entering this trigger by velocityMultiplier, once per
 * entry; a rigidbody already on the ignore list is skipped until it exits.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterPad : MonoBehaviour
{
    public float velocityMultiplier;

    List<Rigidbody2D> ignoreList;
	// Use this for initialization
	void Start ()
    {
        ignoreList = new List<Rigidbody2D>();
	}
	
	void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.attachedRigidbody != null && !ignoreList.Contains(coll.attachedRigidbody))
        {
            ignoreList.Add(coll.attachedRigidbody);
            coll.attachedRigidbody.velocity = coll.attachedRigidbody.velocity * velocityMultiplier;
        }
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        // Exiting clears the body, so its next entry is boosted again.
        ignoreList.Remove(coll.attachedRigidbody);
    }
}
