/*
 * Draws a debug arrow from this object's position, made of a two-point LineRenderer shaft and a
 * rotated arrowhead sprite. Awake must run first to allocate the point array and cache both
 * renderers. Only SetVector redraws, so SetScale must come before it, and SetPosition alone leaves
 * the drawn arrow in place.
 */
using UnityEngine;

public class DebugDrawerVector : MonoBehaviour
{
    public GameObject vectorTop;

    private LineRenderer lineRenderer;
    private SpriteRenderer vectorTopRenderer;

    private Vector3[] positions;

    private float scale;
    private Vector2 vector;


    void Awake()
    {
        positions = new Vector3[2];

        positions[0] = transform.position;
        positions[1] = transform.position;

        vectorTopRenderer = vectorTop.GetComponent<SpriteRenderer>();
        lineRenderer = GetComponent<LineRenderer>();
    }

    public void SetColor(Color color)
    {
        vectorTopRenderer.color = color;
        lineRenderer.startColor = color;
        lineRenderer.endColor = color;
    }

    public void SetScale(float inScale)
    {
        scale = inScale;
    }

    public void SetVector(Vector2 vec)
    {
        vector = vec;
        UpdateVector();
    }

    public void SetPosition(Vector3 pos)
    {
        transform.position = pos;
    }

    void UpdateVector()
    {
        positions[0] = transform.position;
        // The shaft stops 0.2 units short of the tip, so vector (0,2) with scale 1 ends at y 1.8
        // while the head sits at y 2.
        positions[1] = transform.position + (Vector3)vector * scale - (Vector3)vector.normalized * 0.2f;

        vectorTop.transform.position = transform.position + (Vector3)vector * scale;

        // project vector onto x-y plane to calculate angle between y-axis and vector using x-y-function
        float angle = Vector2.Angle(new Vector2(0f, 1f), vector) * - Mathf.Sign(vector.x);
        // A vector pointing right gets a negative z angle, which turns the head clockwise.
        vectorTop.transform.rotation = Quaternion.Euler(0f, 0f, angle);

        lineRenderer.positionCount = 2;
        lineRenderer.SetPositions(positions);
    }
}
