/// <summary>
/// How a panel animates in or out: slide, fade or instant.
/// </summary>
public enum PanelAnimationDirection
{
    SlideUp,
    SlideDown,
    SlideLeft,
    SlideRight,
    FadeIn,
    FadeOut,
    Instant
}
