/*
 * Declares one call that hands an implementer a new 2D position.
 */
using UnityEngine;

public interface ITeleportable
{
    void TeleportTo(Vector2 newPosition);
}
