/*
 * Flips the player's camera facing by facingMod once per entry into this 2D trigger, keeping a
 * player-inside flag that exit, or 0.2 seconds without a stay or enter callback, clears.
 */
using UnityEngine;

public class CameraFlipTrigger : MonoBehaviour
{
    private bool playerInside = false;
    float lastTimeInside;

    [InfoLabel("positive = right")]
    public float facingMod = -2f;
    float timeToLeave = 0.2f;

    void OnTriggerEnter2D(Collider2D collision)
    {
        // While the flag is set, another enter does not flip again.
        if (playerInside)
            return;

        if (collision.tag == TAGS.PLAYER)
        {
            var cpf = collision.GetComponent<CameraPlayerFacing>();
            if (cpf != null)
                cpf.DoFlip(facingMod);
            playerInside = true;
            lastTimeInside = Time.time;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == TAGS.PLAYER)
        {
            playerInside = false;
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == TAGS.PLAYER)
        {
            playerInside = true;
            lastTimeInside = Time.time;
        }
    }

    void Update()
    {
        // Clears the flag if stay callbacks stop without an exit callback, so the next entry can
        // flip.
        if (playerInside && Time.time - lastTimeInside >= timeToLeave)
        {
            playerInside = false;
        }
    }
}
