using UnityEngine;

/// <summary>
/// Draws a line from this object to a fixed world point. The renderer's position count is not set
/// here, so it must already be at least 2.
/// </summary>
public class LineRendererSpotFix : MonoBehaviour
{
    LineRenderer renderer;
    public Vector3 fixPosition = Vector3.zero;
    Vector3[] positions;

    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<LineRenderer>();
        positions = new Vector3[2];
    }

    // Update is called once per frame
    void Update()
    {
        if (renderer != null)
        {
            positions[0] = transform.position;
            positions[1] = fixPosition;
            renderer.SetPositions(positions);
        }
    }
}
