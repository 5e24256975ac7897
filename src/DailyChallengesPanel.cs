/*
 * Shows today's challenge: the level name, what must be done, and either a play button or a
 * completed state with a finish animation. Init runs on Start and decides between the two states
 * from whether a challenge is still available. When the challenge is done, Init places the spine
 * holder at the tween's start value. PostShow then slides it back to the position it had in the
 * layout, recorded in Awake. The static format strings are shared by the fail and pause panels.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class DailyChallengesPanel : UIPanelBase
{
    public TextMeshProUGUI questTitle;
    public TextMeshProUGUI questDescription;
    public TextMeshProUGUI questType;
    public TextMeshProUGUI rewardAmmount;
    public GameObject playButton;
    [Space]
    public GameObject completedText;
    public GameObject spineHolder;
    public TweenParametersVector2 spineShow;
    /// <summary>
    /// The spine holder's layout position, which the show tween returns it to.
    /// </summary>
    Vector2 origSpinePos;

    [Space]
    public SpineAnimationListQuests quest;
    public TimeText timeLeft;

    StateUserChallenge challenge;
    LevelDataEntry levelData;

    /// <summary>
    /// {0} takes the level display name and {1} the time limit in seconds. The rest of the sentence
    /// is wrapped in TextMeshPro color tags, but the two values are not.
    /// </summary>
    public static string superParTimeText = "<color=#FFFFFF80>Finish the level </color>{0}<color=#FFFFFF80> in under </color>{1}<color=#FFFFFF80> seconds.</color>";
    public static string allCoinsText = "<color=#FFFFFF80>Collect all the coins in level </color>{0}<color=#FFFFFF80> in under </color>{1}<color=#FFFFFF80> seconds.</color>";

    public override void Awake()
    {
        // Read before base.Awake so the design-time position is captured before anything else can
        // move the holder.
        origSpinePos = spineHolder.GetRT().anchoredPosition;
        base.Awake();
    }

    void Start()
    {
        Init();
    }

    public override IEnumerator PreShow(RouteParams returnValue, System.Object param = null)
    {
        PreShowStaticStuff();
        yield break;
    }

    public override void PostShow(RouteParams returnValue, System.Object param = null)
    {
        base.PostShow(returnValue, param);

        // Starts the slide-in coroutine and passes its Coroutine along with the fade-out UI event.
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut, StartCoroutine(DoAnimations())));
    }

    IEnumerator DoAnimations()
    {
        // Skipped when the challenge is not done, because Init deactivated the holder.
        if (spineHolder.activeInHierarchy)
        {
            spineHolder.GetRT().DOAnchorPos(origSpinePos, spineShow);
        }
        yield break;
    }

    public void Init()
    {
        // The challenge counts as done once none is available.
        bool challengeDone = !SingletonBase<AppStateManager>.Instance.GetChallengeList().IsChallengeAvailable();
        challenge = SingletonBase<AppStateManager>.Instance.GetChallengeList().GetActiveChallenge();
        levelData = Data.GetLevelDataEntry(challenge.level.name);
        questTitle.text = levelData.displayName;
        switch (challenge.type)
        {
            case StateChallengeType.AllCoins:
                questDescription.text = string.Format(allCoinsText, levelData.displayName, challenge.level.allCoinsParTime);
                questType.text = "All coins challenge";
                break;
            case StateChallengeType.SuperParTime:
                // Time limit rounded up, e.g. par 41 × 0.75 = 30.75 gives 31 seconds.
                questDescription.text = string.Format(superParTimeText, levelData.displayName, (int)Mathf.Ceil(challenge.level.parTime * SingletonBase<AppStateManager>.Instance.GetSettingsList().GetParTimeMultiplier()));
                questType.text = "Speed run challenge";
                break;
        }

        playButton.SetActive(!challengeDone);
        completedText.SetActive(challengeDone);

        if (challengeDone)
        {
            // Puts the holder at the tween's start value; DoAnimations later slides it to
            // origSpinePos.
            spineHolder.GetRT().anchoredPosition = spineShow.value;
            spineHolder.SetActive(true);
        }
        else
        {
            spineHolder.SetActive(false);
        }

        if (challengeDone)
        {
            quest.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.FinishAnimation);
        }
        else
        {
            quest.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.StaticUnfinished);
        }
    }

    void Update()
    {
        
    }

    public void PlayTheLevel()
    {
        // Uses levelData set in Init, so this works only after Start has run.
        SingletonBase<LoadManager>.Instance.LoadSpecificLevel(levelData.worldNumber, levelData.worldIndex, PlayMode.Solo, true, true, LevelPlayMode.DailyChallenge, RankScope.Global, null);
    }
}
