/*
 * Runs a cutscene as chains of Animators, where each animator's trigger reports back when it
 * finishes and the next animator in the active list is switched on. SetChoice picks that list (the
 * main list, choice 1 or choice 2), and when the last animator of a list reports in, that list's
 * Control value decides what happens. Start opens the intro panel route and, for non-outros,
 * starts a realtime timeout that sends an unlock-all-levels achievement event and then skips.
 * SkipText, the PrepareToStart level event and ExitSceneOnLast all lead into ExitLevelAnim. That
 * coroutine stops all animators and may play the camera exit transition; if nextLevelAfterLast is
 * set, it then fades out the level, loads the empty level and routes to the level info panel.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Com.LuisPedroFonseca.ProCamera2D;

public class AfterEffects : MonoBehaviour
{
    /// <summary>
    /// Chosen per list and applied by DoAction when the last animator of that list calls
    /// StartNextAnimator.
    /// </summary>
    public enum Control
    {
        StopOnLast,
        ExitSceneOnLast,
        Nothing
    }

    [Space(7)]

    public bool nextLevelAfterLast;
    
    /// <summary>
    /// 0 selects animatorsList, 1 selects choice1List and 2 selects choice2List; any other value
    /// matches no case and keeps animatorsList.
    /// </summary>
    private int choice;

    public bool transitionCameraOnExit;
    
    public bool isOutro;

    /// <summary>
    /// Set by CamExit when ProCamera2D reports the end of a transition; ExitLevelAnim waits on it
    /// after calling TransitionExit.
    /// </summary>
    private bool waitForCamExit;
    public List<Animator> animatorsList = new List<Animator>();
    public Control actionOnLastAnimators = Control.Nothing;
    
    [Space(7)]

    public List<Animator> choice1List = new List<Animator>();
    public Control actionOnLastChoice1 = Control.ExitSceneOnLast;

    [Space(7)]

    public List<Animator> choice2List = new List<Animator>();
    public Control actionOnLastChoice2 = Control.ExitSceneOnLast;

    [InfoLabel("Set to -1 to use default fadein duration")]
    public float transitionFadeInDuration = 0.4f;

    /// <summary>
    /// Set when ExitLevelAnim first runs and never cleared, so every later exit request on this
    /// instance returns at once.
    /// </summary>
    private bool inExitAnim;

    /// <summary>
    /// Counted in realtime seconds by WaitToUnlockEverything, so Time.timeScale does not stretch
    /// it.
    /// </summary>
    private float unlockEverythingTimeout = 817f;

    void OnEnable()
    {
        // Registration happens only in play mode; the matching check in OnDisable keeps add and
        // remove paired.
        if (!Application.isPlaying)
            return;
        
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
            return;
        
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, which lets it wait for the fade-in below.
    /// </summary>
    private IEnumerator Start()
    {
        IntroPanelParams p;
        if (isOutro)
        {
            p = new IntroPanelParams(false, true);
        }
        else
        {
            p = new IntroPanelParams(true, false);
        }
        SingletonBase<Router>.Instance.StartRoute("INTRO_PANEL", p);

        // Waits for the transition fade-in only when the level is both empty and a cutscene; in
        // any other case it continues straight away.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.levelData.isEmptyLevel && SingletonBase<LoadManager>.Instance.currentSceneData.levelDynamicData.isCutscene)
            yield return StartCoroutine(UITransitionCanvas.WaitForFadeIn());
        
        // Outros get no timeout, so only intros can fire the unlock-all achievement.
        if(!isOutro)
            StartCoroutine(WaitToUnlockEverything());
    }

    private void LevelEventRecieved(object sender, LevelEvent e)
    {
        if (e.type == LevelEvent.Type.PrepareToStart)
        {
            SkipText();
        }
    }

    IEnumerator WaitToUnlockEverything()
    {
        yield return new WaitForSecondsRealtime(unlockEverythingTimeout);
        // The achievement event is sent before SkipText, so it goes out even though the exit that
        // follows runs only once.
        SingletonBase<EventManager>.Instance.SendGameMessage(new GameEvent(GameEvent.Type.AchievementEvent, AchievementTriggerType.UnlockAllLevels));
        SkipText();
    }

    public void StartNextAnimator(GameObject caller)
    {
        // The main list and its Control are the defaults, and the switch replaces them only for
        // choice 1 or 2.
        var currentList = animatorsList;
        var currentControl = actionOnLastAnimators;
        switch (choice)
        {
            case 0:
                break;
            case 1:
                currentList = choice1List;
                currentControl = actionOnLastChoice1;
                break;
            case 2:
                currentList = choice2List;
                currentControl = actionOnLastChoice2;
                break;
        }

        DoNextList(currentList, caller, currentControl);
    }
    
    /// <summary>
    /// Finds the caller in the list. If it is the last entry, the Control action runs; otherwise
    /// the caller is switched off and the next entry is switched on. If the caller is not in the
    /// list, an empty list runs the action, and otherwise the first entry is started. Example with
    /// [A,B,C]: caller B turns B off and C on, caller C runs the action, and a null caller turns A
    /// on.
    /// </summary>
    void DoNextList(List<Animator> animList, GameObject caller, Control actionOnLast)
    {
        for (int i = 0; i < animList.Count; i++)
        {
            if (animList[i].gameObject == caller)
            {
                if (i == animList.Count - 1)
                {
                    DoAction(caller, actionOnLast);
                }
                else
                {
                    caller.SetActive(false);
                    animList[i + 1].gameObject.SetActive(true);
                }

                return;
            }
        }
        
        //we are not playing the animators
        if (animList.Count == 0)
        {
            DoAction(caller, actionOnLast);
            return;
        }

        // A null caller is how a chain is started from the outside, so there is nothing to switch
        // off.
        if (caller != null)
            caller.SetActive(false);
        
        animList[0].gameObject.SetActive(true);
    }
    

    private void DoAction(GameObject caller, Control action)
    {
        switch (action)
        {
            case Control.StopOnLast:
                caller.GetComponent<Animator>().StopPlayback();
                break;
            case Control.ExitSceneOnLast:
                StartCoroutine(ExitLevelAnim());
                break;
            case Control.Nothing:
                break;
        }
    }
    
    void StopAllAnimations()
    {
        foreach (var anim in animatorsList)
        {
            anim.StopPlayback();
        }
        foreach (var anim in choice1List)
        {
            anim.StopPlayback();
        }
        foreach (var anim in choice2List)
        {
            anim.StopPlayback();
        }
    }
    
    public void SkipText()
    {
        StopAllAnimations();
        // Passes true so the camera exit transition plays even when transitionCameraOnExit is off.
        StartCoroutine(ExitLevelAnim(true));
    }
    
    void CamExit()
    {
        waitForCamExit = true;
    }
    
    IEnumerator ExitLevelAnim(bool forceCameraOnExit = false)
    {
        if (inExitAnim)
        {
            yield break;
        }
        
        inExitAnim = true;

        StopAllAnimations();
        
        ProCamera2DTransitionsFX cam = Camera.main.GetComponent<ProCamera2DTransitionsFX>();
        if (cam != null)
        {
            // The exit callback is hooked before any transition starts, so the WaitUntil below can
            // finish.
            cam.OnTransitionExitEnded = CamExit;

            bool exitInProgress = false;
            
            var blt = Camera.main.GetComponent<BasicBlit>();
            print("blt:" + blt);
            // An enabled BasicBlit counts as a transition already in progress. In that case
            // CamExit is also hooked to the end of the enter transition, and no exit is started or
            // waited for, so the code goes on at once.
            if (blt != null && blt.enabled)
            {
                exitInProgress = true;
                cam.OnTransitionEnterEnded = CamExit;
            }
            
            if (!exitInProgress)
            {
                if (transitionCameraOnExit || forceCameraOnExit)
                {
                    cam.TransitionExit();
                    yield return new WaitUntil(() => waitForCamExit);
                }
            }
        }
        else 
        {
            //current scene does not have a camera transition.
            yield return null;
        }
        
        // Without nextLevelAfterLast the coroutine ends with the animators stopped and the scene
        // left loaded; inExitAnim stays true.
        if(!nextLevelAfterLast)
        {
            yield break;
        }

        bool transitionFinished = false;

        // Controls are disabled and the four single music tracks are stopped before the fade.
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.ControlsDisabled));
        
        SoundManager.Stop(SoundEventType.SingleMusicCunning);
        SoundManager.Stop(SoundEventType.SingleMusicHappy);
        SoundManager.Stop(SoundEventType.SingleMusicIntense);
        SoundManager.Stop(SoundEventType.SingleMusicNormal);
        
        // Music volume and pitch are brought back to 1, with tween lengths taken from the current
        // level settings.
        MusicManager.SetVolume(SoundEventType.Music, 1f, 
            SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicFadeDuration);        
        MusicManager.SetPitch(SoundEventType.Music, 1f, 
            SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.musicPitchTweenDuration);
        
        // The fade's callback sets transitionFinished, and that releases the WaitUntil below.
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn, 
            new TransitionParam(transitionFadeInDuration, () => { transitionFinished = true; })));

        yield return new WaitUntil(() => transitionFinished);
        
        // EndLevel runs on the LoadManager, so it keeps running even if this component's
        // GameObject is destroyed or disabled while the empty level loads.
        SingletonBase<LoadManager>.Instance.StartCoroutine(EndLevel());
    }

    IEnumerator EndLevel()
    {
        // levelData is read before LoadEmptyLevel runs and is then passed to the LEVEL_INFO route.
        ParamUILevelInfo myParams = new ParamUILevelInfo(SingletonBase<LoadManager>.Instance.currentSceneData.levelData, FromPanel.DeathPanel);
        
        yield return SingletonBase<LoadManager>.Instance.StartCoroutine(SingletonBase<LoadManager>.Instance.LoadEmptyLevel());
        
        SingletonBase<Router>.Instance.StartRoute("LEVEL_INFO", myParams);
    }

    /// <summary>
    /// Not validated; see choice for how each value is used.
    /// </summary>
    public void SetChoice(int value)
    {
        choice = value;
    }
}
