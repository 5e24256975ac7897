/*
 * Counts a kill through Data.IncreaseJerryCount and shows the new total in a UI text that slides
 * to a set anchored height and fades in.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Jerry : MonoBehaviour
{
    public Text killText;
    public float moveYPos = 200f;
    public float animDuration = 0.3f;
    public Ease ease = Ease.OutBounce;

    // Use this for initialization
    public void Start () {
    }

    public void JERRYKILL()
    {
        if(killText != null)
        {
            killText.text = Data.IncreaseJerryCount().ToString();
            // The true argument makes the tween ignore Time.timeScale, so it still plays while the
            // game is paused.
            killText.rectTransform.DOAnchorPosY(moveYPos, animDuration).SetUpdate(UpdateType.Normal, true).SetEase(ease);
            killText.DOFade(1f, animDuration).SetUpdate(UpdateType.Normal, true).SetEase(ease);
        }
    }
}
