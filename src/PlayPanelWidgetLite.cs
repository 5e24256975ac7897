/*
 * Is a lighter fading canvas-group panel with separate show and hide durations and no event
 * subscriptions; callers drive ShowAll and HideAll. In Awake it hides instantly when the current
 * scene's level settings mark a cutscene or an onboarding level.
 */
using UnityEngine;
using DG.Tweening;

//Widget designed to work with the hen. Requires the correct message sequence, and timely initialization to work properly.
public class PlayPanelWidgetLite : MonoBehaviour
{

    public float showDuration = 0.3f;
    public float hideDuration = 0.3f;
    protected CanvasGroup canvasGroup;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();


        // When levelSettings is null, the cutscene check is skipped and alpha stays as it was
        // authored.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null)
        {
            if ((SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isCutscene || SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.isOnboardingLevel))
            {
                HideInstant();
                return;
            }
        }
    }

    /// <summary>
    /// Unlike hiding, showing sets interactivity from the argument, which is false by default. A
    /// panel that is not fully visible restarts its fade from alpha 0.
    /// </summary>
    protected virtual void ShowAll(bool setInteractible = false)
    {
        canvasGroup.DOKill();
        if (canvasGroup.alpha != 1)
        {
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, showDuration);
        }
        canvasGroup.interactable = setInteractible;
        canvasGroup.blocksRaycasts = setInteractible;
    }

    protected virtual bool HideAll(float duration = -1)
    {
        // -1 selects hideDuration; 0 snaps alpha to 0 instantly.
        if (duration == -1)
        {
            duration = hideDuration;
        }

        if (canvasGroup.alpha != 0)
        {
            if (duration > 0)
            {
                canvasGroup.DOFade(0, duration);
            }
            else
            {
                canvasGroup.alpha = 0;
            }
        }

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        return false;    //Should be deactivated.
    }

    protected virtual bool HideInstant()
    {
        return HideAll(0);
    }

    /// <summary>
    /// Compares alpha exactly against 0, so it returns false while a hide fade is still running and
    /// true only once the fade has finished or a hide was instant.
    /// </summary>
    public bool IsHidden()
    {
        if (canvasGroup.alpha == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
