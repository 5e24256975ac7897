/*
 * Fades a play-panel canvas group in and out in response to level and UI events, and subscribes to
 * them only while enabled in play mode. On enable, the panel shows unless the level is for dummies
 * or the scene is in the outro or main menu. Hiding also makes it non-interactive and lets
 * raycasts pass through. Init returns false on replays so the caller can deactivate it.
 */
using UnityEngine;
using DG.Tweening;

//Widget designed to work with the hen. Requires the correct message sequence, and timely initialization to work properly.
public class PlayPanelWidget : MonoBehaviour
{

    /// <summary>
    /// Fade length used by ShowAll and by any HideAll call given the -1 default.
    /// </summary>
    public static readonly float tweenDuration = 0.3f;
    protected CanvasGroup canvasGroup;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Passing -1 makes this a normal timed fade-out rather than an instant one, so the panel
        // starts hidden.
        HideAll(-1);
    }

    protected virtual void OnEnable()
    {
        // In edit mode the widget returns without subscribing or touching alpha. OnDisable has the
        // same guard so that subscribe and unsubscribe stay paired.
        if (!Application.isPlaying)
        {
            return;
        }

        LevelManager.AddLevelEventListener(LevelEventRecieved);
        UIRoot.AddUIListener(UIRecieved);

        if (!SingletonBase<LoadManager>.Instance.currentSceneData.levelData.isForDummies
            && SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.Outro
            && SingletonBase<LoadManager>.Instance.currentSceneData.levelState != LevelState.MainMenu)
        {
            ShowAll();
        }
        else
        {
            HideInstant();
        }

    }

    protected void OnDisable()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
        UIRoot.RemoveUIListener(UIRecieved);
    }

    protected virtual void LevelEventRecieved(System.Object sender, LevelEvent e)
    {
        // LevelData hides the panel; LevelReadyToStart, IntroCountdownStart and GameStart show it;
        // all other event types are ignored.
        if (e.type == LevelEvent.Type.LevelReadyToStart || e.type == LevelEvent.Type.IntroCountdownStart)
        {
            ShowAll();
        }
        else if (e.type == LevelEvent.Type.LevelData)
        {
            HideAll();
        }
        else if (e.type == LevelEvent.Type.GameStart)
        {
            ShowAll();
        }

    }


    protected virtual void UIRecieved(System.Object sender, UIEvent e)
    {
        if (e.eventType == UIEvent.Type.FadeOutPlayPanels)
        {
            HideAll();
        }

    }

    protected virtual void ShowAll()
    {
        // Stops any coroutines and fades still running on this widget before the fade starts.
        StopAllCoroutines();
        canvasGroup.DOKill();

        // A fully visible panel is left alone. Any other alpha, including a half-finished fade at
        // 0.5, restarts from 0 and fades to 1. Only alpha is animated; interactable and
        // blocksRaycasts keep whatever HideAll last set.
        if (canvasGroup.alpha != 1)
        {
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, tweenDuration);
        }
    }

    /// <summary>
    /// When a level is intiated.
    /// </summary>
    /// <returns>false - if should be deactivated</returns>
    public virtual bool Init()
    {
        // On a replay the panel hides and reports false, meaning it should be deactivated;
        // otherwise it stays as it is and reports true.
        if (LevelLifecycleManager.IsReplay())
        {
            return HideAll();
        }
        else
        {
            return true;
        }

    }

    protected virtual bool HideAll(float duration = -1)
    {
        StopAllCoroutines();

        // -1 is the "use default" value. After this, 0 snaps alpha to 0 at once and a positive
        // value fades over that many seconds.
        if (duration == -1)
        {
            duration = tweenDuration;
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

        // These are cleared even when alpha was already 0, so a hidden panel never takes input.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        return false;    //Should be deactivated.
    }

    protected virtual bool HideInstant()
    {
        return HideAll(0);
    }
}
