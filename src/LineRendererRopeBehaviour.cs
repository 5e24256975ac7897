using UnityEngine;

/// <summary>
/// Draws a two-point world-space line between two transforms every frame. Both transforms must be
/// assigned, or Update throws.
/// </summary>
public class LineRendererRopeBehaviour : MonoBehaviour
{
    public Transform firstPosition;
    public Transform secondPosition;
    LineRenderer lRenderer;
    Vector3[] positions;

    // Start is called before the first frame update
    void Start()
    {
        lRenderer = GetComponent<LineRenderer>();
        lRenderer.positionCount = 2;
        lRenderer.useWorldSpace = true;
        positions = new Vector3[2];
    }

    // Update is called once per frame
    void Update()
    {
        // This is null only when no LineRenderer is on the object, and then nothing is drawn.
        if (lRenderer != null)
        {
            positions[0] = firstPosition.position;
            positions[1] = secondPosition.position;
            lRenderer.SetPositions(positions);
        }
    }
}
