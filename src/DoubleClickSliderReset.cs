/*
 * Sets the ReplaySlider on this object to 0.5 on a double click, detected either from the event's
 * click count or from two clicks within 0.4 unscaled seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
 
public class DoubleClickSliderReset : MonoBehaviour, IPointerClickHandler
{
    private float lastTapUTime;
    private float doubleTapDTime = 0.4f;
 
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount >= 2)
        {
            ResetValue();
        }
        else
        {
            // Unscaled time keeps this window working while timeScale is zero or slowed.
            if (Time.unscaledTime - lastTapUTime <= doubleTapDTime)
            {
                ResetValue();
            }
        }
        lastTapUTime = Time.unscaledTime;
    }
 
    private void ResetValue()
    {
        GetComponent<ReplaySlider>().value = 0.5f;
    }
}
