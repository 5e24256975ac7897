/// <summary>
/// A route id with its argument and, optionally, the animation to start it with.
/// </summary>
public interface IUIParameter
{
    string GetId();
    object GetParameter();
    PanelAnimationDirection? GetAnimationDirection();
    PanelAnimationParam GetPanelAnimationParam();
}
