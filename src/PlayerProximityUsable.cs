/*
 * Turns a list of IUsable targets on while the player is inside this object's trigger and off when
 * the player leaves. Start checks that the collider is a trigger, then calls UnUse on every target
 * so they begin off. Entry by a player-tagged collider calls Use and exit calls UnUse, each with
 * this game object as caller.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider2D))]
public class PlayerProximityUsable : MonoBehaviour
{
    public List<GameObject> targets = new List<GameObject>();

    public void Start()
    {
        Collider2D c = GetComponent<Collider2D>();
        if (c.isTrigger == false)
        {
            // A non-trigger collider never raises the trigger callbacks; Debug.Break pauses the
            // editor so the setup gets noticed.
            Debug.LogError("MY Collider:" + this.transform.root.name + " is NOT Trigger");
            Debug.Break();
        }

        // invert in beggin
        UnUseAll();
    }

    void UnUseAll()
    {
        foreach (var obj in targets)
        {
            // Targets without an IUsable component are skipped silently.
            IUsable target = obj.GetComponent<IUsable>();
            if (target != null)
            {
                target.UnUse(this.gameObject);
            }
        }
    }

    void UseAll()
    {
        foreach (var obj in targets)
        {
            IUsable target = obj.GetComponent<IUsable>();
            if (target != null)
            {
                target.Use(this.gameObject);
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (targets == null)
        {
            return;
        }

        if (collision.tag == TAGS.PLAYER)
        {
            UseAll();
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (targets == null)
        {
            return;
        }

        if (collision.tag == TAGS.PLAYER)
        {
            UnUseAll();
        }
    }
}
