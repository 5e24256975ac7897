/*
 * Lets the player choose between the user passed in the params and the current user. PreShow fills
 * two summaries, each with name, level and skin, from the passed UserDetectedPanelParams and from
 * the app's current user, and shows content1. Choosing either one records the choice on
 * FacebookManager, sets the matching warning text and slides to content2, while cancel slides
 * back. Proceed waits for a fade-in and then hands the route id to FacebookManager to carry out
 * the choice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using DG.Tweening;

public class UserDetectedPanelParams
{
    public RouteCall lastRouteCall;
    public StateUser user;
}

public class UserDetectedPanel : UIPanelBase
{
    public TextMeshProUGUI oldName;
    public TextMeshProUGUI oldLevel;
    public SpineSkinController oldSkin;

    [Space]
    public TextMeshProUGUI currentName;
    public TextMeshProUGUI currentLevel;
    public SpineSkinController currentSkin;

    [Space]
    public RectTransform content1;
    public RectTransform content2;

    [Space]
    public TextMeshProUGUI warningText;
    [TextArea]
    public string warningRestoreUser;
    [TextArea]
    public string warningKeepUser;

    UserDetectedPanelParams myParams;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        // TRACKING START
        PreShowStaticStuff();

        SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("facebook_ask_restore", true);
        // TRACKING END
        content1.anchoredPosition = Vector2.zero;
        content1.gameObject.SetActive(true);
        content2.gameObject.SetActive(false);
        // Without these params the old-user fields keep whatever they held and myParams is null.
        if (param is UserDetectedPanelParams)
        {
            myParams = (UserDetectedPanelParams)param;
            oldName.text = myParams.user.name;
            oldLevel.text = myParams.user.xpLevel.ToString();
            oldSkin.SetSkin(myParams.user.metadata.skin.name);
            currentName.text = SingletonBase<AppStateManager>.Instance.GetUser().name;
            currentLevel.text = SingletonBase<AppStateManager>.Instance.GetUser().xpLevel.ToString();
            currentSkin.SetSkin(SingletonBase<AppStateManager>.Instance.GetUser().metadata.skin.name);
        }
        else
        {
            myParams = null;
        }
        yield break;
    }

    public void UseCurrentPressed()
    {
        SingletonBase<FacebookManager>.Instance.SetRestoreOrKeep(false);

        warningText.text = warningKeepUser;

        ShowContent2();
    }
    public void UseOldPressed()
    {
        SingletonBase<FacebookManager>.Instance.SetRestoreOrKeep(true);

        warningText.text = warningRestoreUser;

        ShowContent2();
    }

    void ShowContent2()
    {
        InputManager.uiInputDisabled = true;
        StartCoroutine(_ShowContent2());
    }

    IEnumerator _ShowContent2()
    {
        // Reads direction, duration, ease and overshoot from the panel's default show animation.
        PanelAnimationDirection panelAnimationDirection = myPanelAnimation.GetDefaultShow().direction;
        float time = myPanelAnimation.GetDefaultShow().duration;
        Ease ease = myPanelAnimation.GetDefaultShow().ease;
        float overshoot = myPanelAnimation.GetDefaultShow().easeOvershoot;

        // content2 starts off-screen on the show side while content1 moves to the opposite side;
        // both tweens share one duration, so waiting on content2 alone covers both.
        content2.anchoredPosition = UIPanelAnimation.GetStartPosition(panelAnimationDirection);
        content2.gameObject.SetActive(true);

        content1.DOAnchorPos(UIPanelAnimation.GetInversePosition(panelAnimationDirection), time).SetEase(ease, overshoot);
        yield return content2.DOAnchorPos(Vector2.zero, time).SetEase(ease, overshoot).WaitForCompletion();

        // content1 is hidden and UI input restored only after the slide ends.
        content1.gameObject.SetActive(false);
        InputManager.uiInputDisabled = false;
    }

    void ShowContent1()
    {
        InputManager.uiInputDisabled = true;
        StartCoroutine(_ShowContent1());
    }

    IEnumerator _ShowContent1()
    {
        // The reverse slide takes its settings from the default hide animation instead.
        PanelAnimationDirection panelAnimationDirection = myPanelAnimation.GetDefaultHide().direction;
        float time = myPanelAnimation.GetDefaultHide().duration;
        Ease ease = myPanelAnimation.GetDefaultHide().ease;
        float overshoot = myPanelAnimation.GetDefaultHide().easeOvershoot;
        content1.anchoredPosition = UIPanelAnimation.GetStartPosition(panelAnimationDirection);
        content1.gameObject.SetActive(true);

        content2.DOAnchorPos(UIPanelAnimation.GetInversePosition(panelAnimationDirection), time).SetEase(ease, overshoot);
        yield return content1.DOAnchorPos(Vector2.zero, time).SetEase(ease, overshoot).WaitForCompletion();

        content2.gameObject.SetActive(false);
        InputManager.uiInputDisabled = false;
    }

    public void ProceedPressed()
    {
        InputManager.uiInputDisabled = true;
        // Input stays disabled, and the continuation runs in the fade-in callback.
        UITransitionCanvas.WaitForFadeInAutonomous(() =>
        {
            SingletonBase<FacebookManager>.Instance.ContinueWithRestoreOrKeep(myRoute.id);
        }, -1f, UITransitionCanvas.FadeType.FadeIn);
    }

    public void CancelPressed()
    {
        ShowContent1();
    }
}
