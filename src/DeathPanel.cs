/*
 * Shows the screen after the player dies in a level: a header for the current level, a random fun
 * fact, a two-word caption, and a computer, rabbit and play button that slide up into place after
 * set real-time delays. Awake records each element's resting Y. On each showing,
 * PreGameObjectEnable stops leftover coroutines and hides the elements. PreShow then pushes the
 * computer and rabbit below their resting spots and starts the play-button slide, and PostShow
 * starts the computer and rabbit slides. From here the player can return to level info, restart,
 * watch a replay or open help, and a middle-click restarts while canRestartLevel is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

using TMPro;

public class DeathPanel : UIPanelBase
{
	public StoryDeathHeaderInstantiator header;
	public TextMeshProUGUI funFactTitle;
	public TextMeshProUGUI funFactText;
	public RectTransform funFactsContent;

	[Space]
	public TextMeshProUGUI fluffText;

	[Space]
	public RectTransform playButton;
	/// <summary>
	/// Resting Y captured once in Awake; every slide-in tween ends at these stored values rather
	/// than at wherever the element currently sits.
	/// </summary>
	float playButtonOrigY;
	public float playButtonDelay = 1.5f;
	public float playButtonDuration = 0.2f;
	public Ease playButtonEase = Ease.OutBack;
	public float playButtonOvershoot = 0.5f;
	public GameObject overlayButton;

	[Space]
	public RectTransform computer;
	float computerOrigY;
	public float computerDelay = 1.0f;
	public float computerShowDuration = 0.3f;
	public Ease computerShowEase = Ease.OutBack;
	public float computerShowOvershoot = 0.5f;


	[Space]
	public RectTransform rabbit;
	public RectTransform rabbitShadow;
	float rabbitOrigY;
	float rabbitShadowOrigY;
	public float rabbitDelay = 1.0f;
	public float rabbitShowDuration = 0.3f;
	public Ease rabbitShowEase = Ease.OutBack;
	public float rabbitShowOvershoot = 0.5f;
	/// <summary>
	/// Reset to false on each enable and set true only after the rabbit shadow's slide has
	/// finished.
	/// </summary>
	bool rabbitReady = false;
	[Space]
	public TweenParameters rabbitClick;
	public TweenParameters rabbitShadowClick;

	LevelDataEntry level;

	/// <summary>
	/// True from PreGameObjectEnable until PreHide, so the middle-click restart in Update works
	/// only while this panel is up.
	/// </summary>
	bool canRestartLevel;

	public override void Awake()
	{
		base.Awake();

		playButtonOrigY = playButton.anchoredPosition.y;
		computerOrigY = computer.anchoredPosition.y;
		rabbitOrigY = rabbit.anchoredPosition.y;
		rabbitShadowOrigY = rabbitShadow.anchoredPosition.y;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (CanProcessEscape())
			{
				// The shared flag stops a second Escape from starting another route while one is
				// in progress; this panel clears it again in PreShow.
				if (InputManager.uiInputDisabled)
				{
					return;
				}
				InputManager.uiInputDisabled = true;
				Router.Instance.StartRoute("LEVEL_INFO", GetComponent<RouteUIParamLevelInfo>());


			}
		}

		if (Input.GetMouseButtonDown(2))
		{
			if (canRestartLevel)
			{
				RestartLevel();
			}
		}
	}

	IEnumerator ShowComputer()
	{
		// Real-time wait, so the delay still elapses when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(computerDelay);
		computer.gameObject.SetActive(true);
		computer.DOAnchorPosY(computerOrigY, computerShowDuration).SetEase(computerShowEase, computerShowOvershoot);
	}

	IEnumerator ShowRabbit()
	{
		yield return new WaitForSecondsRealtime(rabbitDelay);
		rabbit.gameObject.SetActive(true);
		rabbitShadow.gameObject.SetActive(true);
		rabbit.DOAnchorPosY(rabbitOrigY, rabbitShowDuration).SetEase(rabbitShowEase, rabbitShowOvershoot);
		// Only the shadow tween is awaited; both tweens use the same duration and ease, so they
		// finish together before rabbitReady is set.
		yield return rabbitShadow.DOAnchorPosY(rabbitShadowOrigY, rabbitShowDuration).SetEase(rabbitShowEase, rabbitShowOvershoot).WaitForCompletion();
		rabbitReady = true;
	}

	IEnumerator ShowPlayButton()
	{
		yield return new WaitForSecondsRealtime(playButtonDelay);
		playButton.gameObject.SetActive(true);
		// Drops the button by its height plus its resting Y, e.g. resting Y 40 and height 100
		// moves it from 40 to -100, then the tween brings it back up to 40.
		playButton.anchoredPosition += new Vector2(0, -(playButton.rect.height + playButtonOrigY));
		yield return playButton.DOAnchorPosY(playButtonOrigY, playButtonDuration).SetEase(playButtonEase, playButtonOvershoot).WaitForCompletion();
		// The overlay enabled in PreGameObjectEnable is turned off only once the play button has
		// landed.
		overlayButton.SetActive(false);


	}

	public override void PostShow(RouteParams returnValue, object param = null)
	{
		base.PostShow(returnValue, param);
		StartCoroutine(ShowComputer());
		StartCoroutine(ShowRabbit());

	}

	public override void PreGameObjectEnable(RouteParams returnValue, object param = null)
	{
		canRestartLevel = true;
		// Stops slides left from a previous showing so they cannot reactivate the elements hidden
		// just below.
		this.StopAllCoroutines();
		rabbitReady = false;

		base.PreGameObjectEnable(returnValue, param);

		overlayButton.SetActive(true);
		computer.gameObject.SetActive(false);
		rabbit.gameObject.SetActive(false);
		rabbitShadow.gameObject.SetActive(false);
		playButton.gameObject.SetActive(false);

		fluffText.text = GetRandomText();
	}



	public override IEnumerator PreShow(RouteParams returnValue, object param = null)
	{
		PreShowStaticStuff();

		// Hiding them until they're ready to show
		computer.anchoredPosition += new Vector2(0, -computer.rect.height);
		// Each shift is one element height down from the current position; ShowComputer and
		// ShowRabbit later tween back to the Y cached in Awake.
		rabbit.anchoredPosition += new Vector2(0, -rabbit.rect.height);
		rabbitShadow.anchoredPosition += new Vector2(0, -rabbitShadow.rect.height);

		StartCoroutine(ShowPlayButton());


		// Re-enables UI input, which the Escape handler sets before routing away.
		InputManager.uiInputDisabled = false;

		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));

		LevelDataEntry _level = Data.GetCurrentLevelData();
		// With no current level, level keeps the value from an earlier showing (null the first
		// time) and Setup still runs with it.
		if (_level != null)
		{
			level = _level;
		}
		else
		{
			Debug.LogError("There is no current level - something went terribly wrong!");
		}

		Setup();
		yield break;

	}

	public override IEnumerator PreHide(RouteParams returnValue, object param = null)
	{
		PreHideStaticStuff();
		canRestartLevel = false;
		yield break;
	}

	public override void PostHide(RouteParams returnValue, object param = null)
	{
		base.PostHide(returnValue, param);
		this.StopAllCoroutines();
	}

	void Setup()
	{
		// Header
		HeaderWidget headerWidget = header.myWidget.GetComponent<HeaderWidget>();
		headerWidget.SetLevel(level);

		FunFact funfact = Data.GetRandomFunFact();
		funFactTitle.text = funfact.title;
		funFactText.text = funfact.text;
	}

	public void GoToLevelSelect()
	{
		// Daily challenge runs go straight to the daily challenges panel with no exit
		// confirmation.
		if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
		{
			Router.Instance.StartRoute("DAILY_CHALLENGES_PANEL");
			return;
		}
		DialogParams dialogParams = new DialogParams();
		// Runs only if the player confirms the exit dialog; it then opens level info for this
		// level with a slide-down animation.
		dialogParams.onOk = () => {
			ParamUILevelInfo levelInfoParams = new ParamUILevelInfo(level, FromPanel.DeathPanel);
			Router.Instance.StartRouteSync("LEVEL_INFO", PanelAnimationDirection.SlideDown, levelInfoParams);
		};
		Router.Instance.StartRouteModal("EXIT_LEVEL_DIALOG", dialogParams);

	}

	public void RestartLevel()
	{
		// Reload this level
		PlayMode playMode = PlayMode.Solo;
		// Friends mode is chosen only when the scene data, its level settings and the
		// playWithFriends flag are all present; otherwise Solo.
		if (LoadManager.Instance.currentSceneData != null && LoadManager.Instance.currentSceneData.levelSettings != null && LoadManager.Instance.currentSceneData.levelSettings.playWithFriends)
		{
			playMode = PlayMode.WithFriends;
		}
		LoadManager.Instance.RestartCurrentLevel(playMode, true, true, LoadManager.Instance.currentSceneData.levelPlayMode);
	}

	public void DoReplay()
	{
		// When replays are not enabled for this level nothing loads, so UI input is turned back on
		// for the next button press.
		if (!RabbitUtils.ShouldEnableReplay(level))
		{
			InputManager.uiInputDisabled = false;
			return;
		}
		LoadManager.Instance.WatchReplayOnCurrentLevel(PlayMode.BestWithPlayer, true, true, LevelPlayMode.Undefined);
	}
	public void PlayWithGhosts()
	{
		Debug.LogError("Ghosts removed");
	}

	static List<string> first = new List<string> { "UNICORN", "RABBIT", "VENTILATOR", "CANDY", "HELIUM", "GURU"};
	static List<string> second = new List<string> { "ERROR", "PROBLEM", "INVALID", "SCARED", "LEAKING", "MEDITATION"};
	static int lastFluffword;
	static int lastFluffword2;
	public static string GetRandomText()
	{
		// Random.Range with ints excludes the maximum, so each step is 1 to 4 for six words and
		// the pick never repeats the last one; e.g. index 5 plus step 3 gives 8 % 6 = 2, which is
		// CANDY.
		lastFluffword += UnityEngine.Random.Range(1, first.Count - 1);
		lastFluffword %= first.Count;
		string a = first[lastFluffword];
		lastFluffword2 += UnityEngine.Random.Range(1, second.Count - 1);
		lastFluffword2 %= second.Count;
		string b = second[lastFluffword2];
		return a + " " + b;
	}

	public void RTFM()
	{
		// Stores the level so the settings panel knows which level was interrupted before it
		// switches to the Help tab.
		SettingsPanelNEW.levelInterrupted = level;
		GotoSettingsTab(SettingsPanelNEW.SettingsTab.Help);
	}


}
