using DG.Tweening;

/// <summary>
/// A tween component of a button effect: UIButtonEffects points it at its button, builds it once
/// and rewinds and replays it on each pointer event.
/// </summary>
public class CustomDoTweenAnimation : DOTweenAnimation
{
}
