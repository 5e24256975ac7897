/*
 * Animates a rabbit, its shadow and a joystick for mouse-button presses, and resets the scroll
 * view to the top when enabled. Awake records their resting y positions and the joystick's y
 * scale, which ScrollMouse(false) tweens back to.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ComputerGroup : MonoBehaviour
{
    public RectTransform rabbit;
    public RectTransform rabbitShadow;
    public RectTransform joystick;

    float rabbitOrigY;
    float rabbitShadowOrigY;
    float joystickOrigScaleY;

    [Space]
    public TweenParameters rabbitClick;
    public TweenParameters rabbitShadowClick;
    public TweenParameters joystickClick;

    protected void Awake()
    {
        rabbitOrigY = rabbit.anchoredPosition.y;
        rabbitShadowOrigY = rabbitShadow.anchoredPosition.y;
        joystickOrigScaleY = joystick.localScale.y;
    }

    [Space]
    public GameObject content;
    public ScrollRect scrollRect;

    protected void OnEnable()
    {
        // 1 is the top of a vertical ScrollRect.
        scrollRect.verticalNormalizedPosition = 1f;
    }

    public void ScrollMouse(bool down)
    {
        if (down)
        {
            // A press moves each piece by its TweenParameters value from the recorded rest height,
            // so rest 40 with value -10 tweens to 30.
            rabbit.DOAnchorPosY(rabbitOrigY + rabbitClick.value, rabbitClick);
            rabbitShadow.DOAnchorPosY(rabbitShadowOrigY + rabbitShadowClick.value, rabbitShadowClick);
            joystick.DOScaleY(joystickClick);
        }
        else
        {
            rabbit.DOAnchorPosY(rabbitOrigY, rabbitClick);
            rabbitShadow.DOAnchorPosY(rabbitShadowOrigY, rabbitShadowClick);
            joystick.DOScaleY(joystickOrigScaleY, joystickClick);
        }
    }
}
