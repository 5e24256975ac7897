/*
 * Draws a scratch trail from copies of its own GameObject. While the left button is held, the
 * object follows the cursor, the copies are spread along the segment from last frame's cursor to
 * this one, and a sliding sound plays. A static list shared by every instance holds up to ten
 * copies. Each copy disables its own component, so only the first object reads input. Releasing
 * the button stops the sound, and a right click or the end of the first frame parks everything off
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScratchCustomLine : MonoBehaviour
{
    /// <summary>
    /// Cap on the shared copy list; each copy's own Start adds another copy until the list holds
    /// this many.
    /// </summary>
    static int numOfClones = 10;
    static List<GameObject> clones = new List<GameObject>();
    private Vector3 lastMouseWorld;
    /// <summary>
    /// Reset to true while the button is up, so the first held frame only records a position
    /// instead of drawing from a stale point.
    /// </summary>
    private bool firstFrame = true;

    // Use this for initialization
    IEnumerator Start()
    {
        // Entries destroyed with an earlier scene no longer count towards the ten.
        clones.RemoveAll(c => c == null);

        if (clones.Count < numOfClones)
        {
            GameObject clone = Instantiate(gameObject, transform.position, transform.rotation);
            clones.Add(clone);
        }

        // Copies find themselves in the list and turn their component off, but the coroutine still
        // runs on to hide itself.
        if (clones.Contains(gameObject))
        {
            GetComponent<ScratchCustomLine>().enabled = false;
        }

        lastMouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        DataStructures.Init();
        DataStructures.settingsController.musicEnabled = false;

        // Hiding waits until the end of the first frame.
        yield return new WaitForEndOfFrame();
        HideMyself();
    }

    // Update is called once per frame
    private void Update()
    {
        Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // z is zeroed so that positions and equality tests stay on the 2D plane.
        mouseWorld.z = 0f;

        if (Input.GetMouseButtonDown(1))
        {
            HideMyself();
            return;
        }
        else if (Input.GetMouseButton(0))
        {
            SetLine(lastMouseWorld, mouseWorld);
        }
        else
        {
            SoundManager.Stop(SoundEventType.WallSlide, gameObject);
            firstFrame = true;
        }

        lastMouseWorld = mouseWorld;
    }

    void SetLine(Vector2 lastMouse, Vector2 mouse)
    {
        // Returns when the cursor has not moved or when this is the first held frame; in both
        // cases it only clears the flag.
        if (lastMouse == mouse || firstFrame)
        {
            firstFrame = false;
            return;
        }

        SoundManager.Play(SoundEventType.WallSlide, gameObject, 1, 1, false);

        transform.position = mouse;
        Vector2 offset = mouse - lastMouse;

        for (var i = 0; i < clones.Count; i++)
        {
            // Copy i sits at fraction (i+1)/count of the segment. With ten copies the first is 10%
            // of the way along and the last lands exactly on the cursor.
            clones[i].transform.position = lastMouse + offset * ((i + 1f) / clones.Count);
        }

        firstFrame = false;
    }

    private void HideMyself()
    {
        // Off-screen parking spot shared by the object and every copy.
        Vector3 dest = new Vector3(-300, -300, 0);
        transform.position = dest;

        foreach (var clone in clones)
        {
            clone.transform.position = dest;
        }
    }
}
