/*
 * Pause screen shown during a level. PreShow fills the header and quests widgets from the current
 * level data and the scene's level play. The buttons and Escape leave the pause by unpausing,
 * restarting or exiting to level info, and the help button records the interrupted level before
 * opening settings.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class PausePanel : UIPanelBase {

    protected LevelDataEntry level;

    public InstantiableUIWidgetInstantiator questsInstantiator;
    QuestsWidgetExtended quests;
    public StoryPauseHeaderInstantiator headerInstantiator;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        LevelDataEntry level = Data.GetCurrentLevelData();
        this.level = level;
        // A missing level is only logged; the method carries on and uses level afterwards.
        if (level == null)
        {
            Debug.LogError("There is no current level - something went terribly wrong!");
        }

        var headerWidget = headerInstantiator.myWidget.GetComponent<HeaderWidget>();
        headerWidget.SetLevel(level);

        var stateLevel = SingletonBase<AppStateManager>.Instance
            .GetLevelPlayList().GetLevelPlayByName(level.levelName);
        
        quests = questsInstantiator.myWidget.GetComponent<QuestsWidgetExtended>();
        // The scene's current stars are passed as both star arguments.
        var currLevel = SingletonBase<LoadManager>.Instance.currentSceneData.levelPlay.GetLevelStars();
        quests.SetLevelStars(currLevel, currLevel, true);
        quests.SetParTime(stateLevel.level.parTime);

        yield break;
    }

    /// <summary>
    /// Escape disables UI input before requesting the level finish and routing to LEVEL_INFO, so
    /// later presses return early.
    /// </summary>
    protected virtual void Update(){
        if(Input.GetKeyDown(KeyCode.Escape)){
            if(CanProcessEscape()){
                if(InputManager.uiInputDisabled){
                    return;
                }
            
                InputManager.uiInputDisabled = true;

                LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.FinishLevelRequest));
                SingletonBase<Router>.Instance.StartRoute("LEVEL_INFO", 
                                                          GetComponent<RouteUIParamLevelInfo>(), false, 
                                                          false);
            }
        }
    }

    /// <summary>
    /// If the level was ReadyToStart when paused, it is unpaused and PLAY_PANEL opens directly;
    /// otherwise PLAY_PANEL opens with count-down parameters built from an empty story list.
    /// </summary>
    public virtual void UnpauseLevelAndGoBackOneRoute(){
         
        if(SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause != null &&
           SingletonBase<LoadManager>.Instance.currentSceneData.lastStateBeforePause == LevelState.ReadyToStart){
            LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.UnpauseRequest));
            SingletonBase<Router>.Instance.StartRoute("PLAY_PANEL");
        }else{
            SingletonBase<Router>.Instance.StartRoute("PLAY_PANEL",
                                                      new CountDownWidgetParams(StoryText.GetEmptyList()));
        }
    }

    /// <summary>
    /// Restarts in WithFriends mode only when the scene's level settings ask for it, otherwise
    /// Solo, after sending the Restart analytic.
    /// </summary>
    public void RestartLevel(){
        // Restart
        PlayMode mode = PlayMode.Solo;
		if(SingletonBase<LoadManager>.Instance.currentSceneData != null && 
           SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings != null && 
		   SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.playWithFriends){
			mode = PlayMode.WithFriends;
		}
		SingletonBase<LevelManager>.Instance.SendLevelAnalytic(LevelAnalyticType.Restart);
		SingletonBase<LoadManager>.Instance.RestartCurrentLevel(mode, true, true, SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode);
    }

    /// <summary>
    /// The exit runs only when the dialog's OK is chosen: it clears the interrupted level, sends
    /// the Exit analytic and opens LEVEL_INFO.
    /// </summary>
    public void GoToLevelInfo(){
		var param = new DialogParams();
		param.onOk = ()=>{
			SettingsPanelNEW.levelInterrupted = null;
			ParamUILevelInfo paramLevelInfo = new ParamUILevelInfo(level, FromPanel.PausePanel);
			SingletonBase<LevelManager>.Instance.SendLevelAnalytic(LevelAnalyticType.Exit);
			SingletonBase<Router>.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, paramLevelInfo);
		};
		SingletonBase<Router>.Instance.StartRouteModal("EXIT_LEVEL_DIALOG", param);
    }

	/// <summary>
	/// Stores the current level as interrupted before opening the Help tab; GoToLevelInfo clears it
	/// again.
	/// </summary>
	public void RTFM(){
		SettingsPanelNEW.levelInterrupted = this.level;
		GotoSettingsTab(SettingsPanelNEW.SettingsTab.Help);
	}
}
