using UnityEngine;

/// <summary>
/// Receives the swipes a Swiper on the same object detects.
/// </summary>
public interface ISwiperListener
{
    void OnSwipeLeft();
    void OnSwipeRight();
    void Offset(Vector2? offsetPerc);
}
