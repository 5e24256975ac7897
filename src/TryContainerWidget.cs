/*
 * Decides on each enable whether this PlayPanelWidget starts shown or hidden. Cutscene and dummies
 * levels hide it at once without registering listeners. Otherwise it listens to level and UI
 * events and shows everything while a level is loaded and not in PreIntro, Outro or MainMenu. In
 * those states, or without level settings, showImmediately chooses between showing and hiding.
 */
using UnityEngine;

public class TryContainerWidget : PlayPanelWidget
{
    public bool showImmediately = false;

    protected override void OnEnable()
    {
        if (!Application.isPlaying) {
            return;
        }
        // levelSettings may be absent; a scene without settings skips this check.
        if (LoadManager.Instance.currentSceneData.levelSettings != null && (LoadManager.Instance.currentSceneData.levelSettings.isCutscene || LoadManager.Instance.currentSceneData.levelSettings.isForDummies)) {
            // Returning here skips listener registration, so in these levels the widget gets no
            // level or UI events while enabled.
            HideInstant();
            return;
        }
        LevelManager.AddLevelEventListener(LevelEventRecieved);
        UIRoot.AddUIListener(UIRecieved);
        

        if (LoadManager.Instance.currentSceneData.levelSettings != null &&
            LoadManager.Instance.currentSceneData.levelState != LevelState.PreIntro &&
            LoadManager.Instance.currentSceneData.levelState != LevelState.Outro &&
            LoadManager.Instance.currentSceneData.levelState != LevelState.MainMenu
            ) {
            ShowAll();
        } else {
            // Example: in MainMenu with showImmediately false the widget hides instantly; with it
            // true everything is shown.
            if ( showImmediately == false ) {
                HideInstant();
            } else {
                ShowAll();
            }
        }
    }

}
