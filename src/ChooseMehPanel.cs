/*
 * Runs the first-time character pick. After an unscaled pause, PreShow sends a user who is already
 * available straight to MAIN_MENU. Otherwise it resets the Data flags, gives each of the four
 * slots its skin and the NotSelected animation, and restores any earlier pick. SkinPressed marks
 * one slot as selected, scales it up and slides the select button into view. SelectPressed stores
 * the chosen skin name and routes to INPUT_PANEL. The mask is off while the panel shows and back
 * on from PreHide.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class ChooseMehPanel : UIPanelBase
{
    public float pauseOnStart = .5f;

    /// <summary>
    /// Each slot pairs a skin name with its controller and animation list. SkinPressed refers to
    /// the slots as 1 to 4.
    /// </summary>
    [Space]
    public string skin1Name;
    public SpineSkinController skin1;
    public SpineAnimationListChooseMeh skin1Animation;
    [Space]
    public string skin2Name;
    public SpineSkinController skin2;
    public SpineAnimationListChooseMeh skin2Animation;
    [Space]
    public string skin3Name;
    public SpineSkinController skin3;
    public SpineAnimationListChooseMeh skin3Animation;
    [Space]
    public string skin4Name;
    public SpineSkinController skin4;
    public SpineAnimationListChooseMeh skin4Animation;

    [Space]
    public RectTransform selectButton;
    public TweenParameters buttonShow;
    public TweenParameters buttonHide;
    /// <summary>
    /// Applied to the parent transform of the chosen skin, and every other parent is reset to one.
    /// </summary>
    public Vector3 selectedScale;

    [Space]
    public TranslationText title;
    public string preSelectedKey = "choose_meh_choose";
    public string postSelectedKey = "choose_meh_good_choice";

    [Space]
    public RectMask2D mask;

    /// <summary>
    /// Stays null until SkinPressed gets 1 to 4. It survives later shows of the same instance,
    /// which is what InitSelected reads.
    /// </summary>
    private string selectedSkinName;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
        // Realtime, so a zero time scale does not stall the pause.
        yield return new WaitForSecondsRealtime(pauseOnStart);
        mask.enabled = false;
        PreShowStaticStuff();

        // Setting interrupt and deactivating the panel before routing stops the rest of this show
        // from running.
        if (SingletonBase<ZenririoNetworkManager>.Instance.IsUserAvailable())
        {
            returnValue.interrupt = true;
            gameObject.SetActive(false);
            SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
            yield break;
        }

        Data.SetArenaUnlockedShown(false);
        Data.showPreload = false;

        skin1.SetSkin(skin1Name);
        skin2.SetSkin(skin2Name);
        skin3.SetSkin(skin3Name);
        skin4.SetSkin(skin4Name);

        skin1Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.NotSelected);
        skin2Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.NotSelected);
        skin3Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.NotSelected);
        skin4Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.NotSelected);

        InitSelected();

        // Only a boxed true shows the button. Null, false or any other type hides it.
        if (param is bool && (bool)param)
        {
            selectButton.anchoredPosition = new Vector2(selectButton.anchoredPosition.x, buttonShow.value);
        }
        else
        {
            selectButton.anchoredPosition = new Vector2(selectButton.anchoredPosition.x, buttonHide.value);
        }

        title.SetTranslationKey(preSelectedKey);
        MainPanel.HidePreloadStuff(myPanelAnimation);
    }

    private void InitSelected()
    {
        // With no earlier pick there is nothing to restore.
        if (selectedSkinName == null)
        {
            return;
        }

        selectButton.anchoredPosition = new Vector2(selectButton.anchoredPosition.x, buttonShow.value);

        // These checks are separate ifs, so when two slots share a name, the later slot wins.
        // Example: if skin2Name equals skin4Name, slot 4 ends up selected.
        if (skin1Name == selectedSkinName)
        {
            SkinPressed(1);
        }

        if (skin2Name == selectedSkinName)
        {
            SkinPressed(2);
        }

        if (skin3Name == selectedSkinName)
        {
            SkinPressed(3);
        }

        if (skin4Name == selectedSkinName)
        {
            SkinPressed(4);
        }
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
    }

    public override IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        PreHideStaticStuff();
        mask.enabled = true;
        yield break;
    }

    public void SkinPressed(int num)
    {
        // All four scales are reset first, so only the slot picked below stays enlarged.
        skin1.transform.parent.localScale = Vector3.one;
        skin2.transform.parent.localScale = Vector3.one;
        skin3.transform.parent.localScale = Vector3.one;
        skin4.transform.parent.localScale = Vector3.one;

        title.SetTranslationKey(postSelectedKey);

        // A num outside 1 to 4 still resets the scales and the title, but it plays no animation
        // and leaves selectedSkinName unchanged.
        if (num == 1)
        {
            skin1Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.Selected);
            skin2Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin3Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin4Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin1.transform.parent.localScale = selectedScale;
            selectedSkinName = skin1Name;
        }
        else if (num == 2)
        {
            skin1Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin2Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.Selected);
            skin3Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin4Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin2.transform.parent.localScale = selectedScale;
            selectedSkinName = skin2Name;
        }
        else if (num == 3)
        {
            skin1Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin2Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin3Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.Selected);
            skin4Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin3.transform.parent.localScale = selectedScale;
            selectedSkinName = skin3Name;
        }
        else if (num == 4)
        {
            skin1Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin2Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin3Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.OtherSelected);
            skin4Animation.PlayAnim(SpineAnimationListChooseMeh.SpineAnimationChooseMeh.Selected);
            skin4.transform.parent.localScale = selectedScale;
            selectedSkinName = skin4Name;
        }

        // The tween runs only when the button is not already at the show height, so repeated
        // presses do not restart it.
        if (selectButton.anchoredPosition.y != buttonShow.value)
        {
            selectButton.DOAnchorPosY(buttonShow);
        }
    }

    public void SelectPressed()
    {
        // With nothing chosen, UI input is turned back on and the panel stays where it is.
        if (selectedSkinName == null)
        {
            InputManager.uiInputDisabled = false;
            return;
        }

        // The choice is saved before the route starts, and the same name is passed on to
        // INPUT_PANEL.
        Data.SetFirstTimeSkinSelection(selectedSkinName);
        SoundManager.Play(SoundEventType.Win);
        SingletonBase<Router>.Instance.StartRoute("INPUT_PANEL", new InputPanelParams() { selectedSkinName = selectedSkinName });
    }

}
