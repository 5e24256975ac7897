using UnityEngine;

/// <summary>
/// Listener of a Sling: told when a drag begins, while it moves and where it ends.
/// </summary>
public interface ISling
{
    void DragBegin();
    void DragInProgress(Vector2 startPosition, Vector2 currentPosition);
    void DragEnd(RectTransform graphic, Vector2 endPosition, Vector2 startPosition);
}
