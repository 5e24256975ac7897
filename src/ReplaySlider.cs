using UnityEngine.UI;

/// <summary>
/// The replay speed slider; DoubleClickSliderReset finds it by this type.
/// </summary>
public class ReplaySlider : Slider
{
}
