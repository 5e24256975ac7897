/*
 * Test component that, while the left button is held, draws a two-point LineRenderer segment from
 * the previous frame's cursor world position to the current one and plays a pop sound. Moves of
 * 0.1 world units or less are ignored.
 */
using UnityEngine;
public class ScratchLineDrawerTest : MonoBehaviour
{
    private LineRenderer lineRenderer;
    private bool startedALine;
    private Vector3 lastMouseWorld;

    // Use this for initialization
    private void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lastMouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    // Update is called once per frame
    private void Update()
    {
        Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouseWorld.z = 0f;

        if (Input.GetMouseButton(0))
        {
            SetLine(lastMouseWorld, mouseWorld);
        }

        DataStructures.Init();

        lastMouseWorld = mouseWorld;
    }

    /// <summary>
    /// Appends b as a new final vertex. The a argument is not used.
    /// </summary>
    private void AddLine( Vector3 a, Vector3 b)
    {
        lineRenderer.positionCount += 1;
        lineRenderer.SetPosition(lineRenderer.positionCount - 1, b);
    }

    private void AddPoint(Vector3 a)
    {
        print("Adding point:" + a);
        lineRenderer.positionCount += 1;
        lineRenderer.SetPosition(lineRenderer.positionCount - 1, a);
    }

    private void SetLine(Vector3 a, Vector3 b)
    {
        if (a == b)
        {
            return;
        }

        // A move of 0.05 units, for example, leaves the line unchanged.
        if (Vector3.Distance(a, b) <= 0.1f)
        {
            return;
        }

        // Resetting the count to two replaces the line each call instead of extending it.
        lineRenderer.positionCount = 2;
        lineRenderer.SetPosition(0, a);
        lineRenderer.SetPosition(1, b);

        SoundManager.Play(SoundEventType.Pop, 1, 1, false);
    }
}
