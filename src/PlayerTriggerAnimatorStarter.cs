/*
 * Fires the animator's "start" trigger when the player either collides with this object or enters
 * its trigger.
 */
using UnityEngine;

public class PlayerTriggerAnimatorStarter : MonoBehaviour
{
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // GetComponentInChildren checks this object itself before its children.
        animator = GetComponentInChildren<Animator>();
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.collider.tag == TAGS.PLAYER)
        {
            animator.SetTrigger("start");
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.tag == TAGS.PLAYER)
        {
            animator.SetTrigger("start");
        }
    }
}
