/*
 * Maps IUsable onto the inherited All method: Use passes activate, UnUse passes its inverse, and
 * both return true.
 */
using UnityEngine;

public class UsableActivator : ActivatorBase, IUsable
{
    public bool activate = true;

    public virtual bool UnUse(GameObject caller)
    {
        All(!activate);
        return true;
    }

    public virtual bool Use(GameObject caller)
    {
        All(activate);
        return true;
    }
}
