/*
 * Plays an in-level story overlay. A StartStoryWidget level event carrying StoryWidgetParams shows
 * the panel, sets the character's skin, and steps through the lines, each held for its own
 * duration, before fading out. Level events are heard only while the widget is enabled. Game
 * start, replay, skip and prepare-to-start fade it out, and a pause hides the panel at once.
 * Fading clears the animator's ShowHide flag and hides everything after the clip length read in
 * Awake.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// texts are shown in list order; skinID may be left null and is passed as is to SetSkin.
/// </summary>
public class StoryWidgetParams
{
    public List<LineHolder> texts;
    public string skinID;

    public StoryWidgetParams( List<LineHolder> inTexts, string inSkinID = null ) {
        texts = inTexts;
        skinID = inSkinID;
    }
}
public class StoryWidget : MonoBehaviour
{
    public TextMeshProUGUI storyText;
    public GameObject myPanel;
    public Animator animator;
    public float initialDelay = 1.0f;
    /// <summary>
    /// Replaced in Awake by the length of the animation clip, and used as the wait before Hide
    /// after a fade starts.
    /// </summary>
    private float duration = 0.4f;

    public SkeletonGraphic rabbit;

    private void Awake() 
    {
        // Expects an Animation component with a clip on the animator's object; without one Awake
        // throws.
        duration = animator.gameObject.GetComponent<Animation>().clip.length;
        Hide();   
    }

    void OnEnable()
    {
        if (!Application.isPlaying) {
            return; // To avoid exceptions in editor
        }
        LevelManager.AddLevelEventListener(LevelEventRecieved);

        // With level settings present and the level in PreIntro, the panel is left as it is; in
        // every other case it is hidden.
        if (LoadManager.Instance.currentSceneData.levelSettings != null && LoadManager.Instance.currentSceneData.levelState == LevelState.PreIntro) {

        } else {
            Hide();
        }
    }

    void OnDisable()
    {
        if (!Application.isPlaying) {
            return; // To avoid exceptions in editor
        }
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
        Hide();
    }

    private void LevelEventRecieved( object sender, LevelEvent e )
    {
        if (e.type == LevelEvent.Type.StartStoryWidget) {
            // && binds tighter than ||, so this reads isForDummies || (!isOnboardingLevel &&
            // playMode != Arena): a story shows only in onboarding levels or in arena play, and
            // never in dummies levels.
            if (LoadManager.Instance.currentSceneData.levelSettings.isForDummies
            || !LoadManager.Instance.currentSceneData.levelSettings.isOnboardingLevel && LoadManager.Instance.currentSceneData.playMode != PlayMode.Arena
            ) {
                return;
            }
            if ( e.obj != null && e.obj is StoryWidgetParams ) {
                SetupStory(e.obj as StoryWidgetParams);
            }
        }
        else if( e.type == LevelEvent.Type.GameStart || e.type == LevelEvent.Type.ReplayStart)
        {
            FadeOut();
        }
        else if (e.type == LevelEvent.Type.IntroPanelSkipped || e.type == LevelEvent.Type.PrepareToStart)
        {
            FadeOut();
        }
        else if (e.type == LevelEvent.Type.LevelPaused)
        {
            myPanel.SetActive(false);
        }
    }

    void SetupStory( StoryWidgetParams story )
    {
        // Stopping coroutines first cancels a running line sequence or fade, so a new story starts
        // over.
        StopAllCoroutines();
        GetComponentInChildren<SpineControllerChatWidget>(true).Play();
        SetSkin( story.skinID );
        myPanel.SetActive( true );
        // Rewind before Play restarts the panel animation from its start even if it is still
        // playing.
        myPanel.GetComponent<Animation>().Rewind();
        myPanel.GetComponent<Animation>().Play();
        animator.SetBool( "ShowHide", true );
        StartCoroutine( ShowText(story.texts));
    }

    private IEnumerator ShowText( List<LineHolder> lines )
    {
        // WaitForSeconds uses scaled time, so a lowered timeScale stretches the delay and each
        // line's hold.
        yield return new WaitForSeconds(initialDelay);
        foreach (LineHolder line in lines) {
            SoundManager.Play(SoundEventType.StoryTextAppear);
            SetText(line.line);
            yield return new WaitForSeconds(line.duration);
        }
        // An empty line list fades out right after initialDelay.
        FadeOut();
    }

    public virtual void SetSkin( string skinID ) {
        rabbit.initialSkinName = skinID;
        rabbit.Initialize(true);

    }
    public void Hide()
    {
        StopAllCoroutines();
        SetText(string.Empty);
        myPanel.SetActive(false);
    }

	public void SetText( string value )
	{
        storyText.text = value;
	}

    public void FadeOut()
    {
        // Does nothing when layer 0 of the animator is already in the Hidden state; otherwise each
        // call starts its own fade.
        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Hidden")) {
            return;
        }

        StartCoroutine( FadeOutAndHide() );
    }

    private IEnumerator FadeOutAndHide()
    {
        animator.SetBool("ShowHide", false);
        yield return new WaitForSeconds(duration);
        Hide();
    }
}
