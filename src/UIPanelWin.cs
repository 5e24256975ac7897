/*
 * Shows the level-win panel from a ParamUIWinInfo holding the level and its old and new stars, and
 * moves on from it. PreShow rebuilds the quests widget and, given that param, feeds it the stars
 * and the level's par time; PostShow then plays the widget's animations. Leaving goes through
 * ProceedToLevelInfo, which builds gold-received params and starts the GOLD_RECIEVED route, called
 * from the panel or forced by the timer. A level-end camera event can route to LEVEL_INFO instead.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

[System.Serializable]
public class ParamUIWinInfo
{
    public LevelDataEntry level;
    public LevelStars oldStars;
    public LevelStars newStars;

    public ParamUIWinInfo()
    {

    }

    public ParamUIWinInfo(LevelDataEntry inLevel, LevelStars inOldStars, LevelStars inNewStars)
    {
        level = inLevel;
        oldStars = inOldStars;
        newStars = inNewStars;
    }
}

public class WinPanel : UIPanelBase
{
    public WinQuestsInstantiator questsInstantiator;
    QuestsWidget quests;

    ParamUIWinInfo myParam;
    public float questsAnimDelay = 0.5f;

    private void OnEnable()
    {
        // Listeners are added and removed only in play mode.
        if (!Application.isPlaying) return;
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    private void OnDisable()
    {
        if (!Application.isPlaying) return;
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    private void LevelEventRecieved(System.Object sender, LevelEvent e)
    {
        switch (e.type)
        {
            case LevelEvent.Type.LevelEndCameraFinished:
                // Routes to LEVEL_INFO only when the panel is not yet shown and ready, or when UI
                // input is disabled. Clearing the flag and disabling input first makes any later
                // unforced ProceedToLevelInfo call return without doing anything.
                if (!panelShownAndReady || InputManager.uiInputDisabled)
                {
                    panelShownAndReady = false;
                    InputManager.uiInputDisabled = true;
                    ParamUILevelInfo param = new ParamUILevelInfo(SingletonBase<LoadManager>.Instance.currentSceneData.levelData, FromPanel.WinPanel);

                    SingletonBase<Router>.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, param);
                }
                break;
            default:
                break;
        }
    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));

        questsInstantiator.ReInstantiate();

        if (param != null && param is ParamUIWinInfo)
        {
            myParam = (ParamUIWinInfo)param;
            SetupEverything(myParam);
        }

        yield break;
    }
    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);

        // quests is set in SetupEverything, which PreShow runs only when it is given a
        // ParamUIWinInfo.
        quests.PlayAnimations(questsAnimDelay);
    }
    public override void PostHide(RouteParams returnValue, object param = null)
    {
        base.PostHide(returnValue, param);

    }

    public void SetupEverything(ParamUIWinInfo winInfo)
    {
        quests = questsInstantiator.myWidget.GetComponent<QuestsWidget>();
        quests.SetLevelStars(winInfo.oldStars, winInfo.newStars);

        quests.SetParTime(SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.level.parTime);
    }

    protected override void AfterTimerMethod()
    {
        ProceedToLevelInfo(true);
    }

    public void ProceedToLevelInfo(bool forced = false)
    {
        // Without force this runs only once the panel is shown and ready, and clearing the flag
        // makes later unforced calls return here.
        if (!panelShownAndReady && !forced) return;
        panelShownAndReady = false;
        InputManager.uiInputDisabled = true;
        StopAllCoroutines();
        GoldRecievedParams param = new GoldRecievedParams { ammountRecieved = PlayerCoins.GetCoinsCollected(), fromPanel = FromPanel.WinPanel };
        // Stars are copied only when both are present, and the level falls back to the current
        // scene's level data.
        if (myParam != null && myParam.newStars != null && myParam.oldStars != null)
        {
            param.oldStars = myParam.oldStars;
            param.newStars = myParam.newStars;
        }
        if (myParam != null && myParam.level != null)
        {
            param.level = myParam.level;
        }
        else
        {
            param.level = SingletonBase<LoadManager>.Instance.currentSceneData.levelData;
        }
        SingletonBase<Router>.Instance.StartRoute("GOLD_RECIEVED", param);
    }
}
