/*
 * Passes onEnterSet to the inherited All method when the player enters the trigger. When the
 * player leaves it passes the opposite value, unless deactivateOnExit is cleared, in which case
 * the enter state stays.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TriggerActivator : ActivatorBase
{
    public bool deactivateOnExit = true;
    public bool onEnterSet = true;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == TAGS.PLAYER)
        {
            All(onEnterSet);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!deactivateOnExit)
        {
            return;
        }

        if (collision.tag == TAGS.PLAYER)
        {
            All(!onEnterSet);
        }
    }
}
