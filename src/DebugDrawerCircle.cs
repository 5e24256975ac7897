/*
 * Shows a debug circle as a child sprite. Awake caches the child's SpriteRenderer, and SetColor
 * depends on that cache. SetCircle scales the child, while SetPosition moves this object.
 */
using UnityEngine;

public class DebugDrawerCircle : MonoBehaviour
{
    public GameObject circle;

    private SpriteRenderer circleRenderer;

    void Awake()
    {
        circleRenderer = circle.GetComponent<SpriteRenderer>();
    }

    public void SetColor(Color color)
    {
        circleRenderer.color = color;
    }

    public void SetCircle(float size)
    {
        Vector3 scale = Vector3.zero;
        scale.x = size;
        scale.y = size;
        scale.z = 1f;
        circle.transform.localScale = scale;
    }

    public void SetCircle(Vector2 size)
    {
        // The cast sets z to 0, so z is reset to 1 to keep the scale from collapsing.
        Vector3 scale = (Vector3)size;
        scale.z = 1f;
        circle.transform.localScale = scale;
    }

    public void SetPosition(Vector3 pos)
    {
        this.transform.position = pos;
    }
}
