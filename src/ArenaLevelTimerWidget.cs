/*
 * Shows a running level clock next to the nearest recorded arena time the player has not yet
 * passed, along with that time's owner name and color. Each frame, Update reads the level timer
 * once into frameTime. CalculateTimes then picks the target from a list built lazily from the
 * arena's best, global rank, country rank and friend plays, sorted fastest first. SetClock writes
 * the clock, name and colors. Awake, OnEnable and level events decide visibility, hiding the
 * widget in cutscenes and, except in Awake, in isForDummies levels; OnEnable clears timesInited so
 * the list is rebuilt on each enable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class ArenaLevelTimerWidget : PlayPanelWidget
{
	public TextMeshProUGUI playerName;
	public ColorSwitcher playerColor;
	public TimeText clockText;
	public ColorSwitcher clockColor;
	public bool showImmediately;
	private bool timesInited;
	/// <summary>
	/// Fallback target used when no recorded times exist; its -1 time is the marker SetClock checks
	/// to show a plain clock.
	/// </summary>
	private TimeAndPlayer emptyTimes = new TimeAndPlayer("You", -1f, RabbitColors.White);
	private TimeAndPlayer current;
	
	private List<TimeAndPlayer> times;
	/// <summary>
	/// Set when the elapsed time has passed every stored time, and only cleared when the list is
	/// rebuilt, so it stays set for the rest of the run.
	/// </summary>
	private bool goneOver;
	private float diffTime;

	private float frameTime;
	private bool foundTimeOnThisFrame;

	protected override void Awake()
	{
		base.Awake();
		
		if (LoadManager.Instance.currentSceneData.levelSettings != null && LoadManager.Instance.currentSceneData.levelSettings.isCutscene)
		{
			HideInstant();
			return;
		}

		if (showImmediately)
		{
			ShowAll();
		}
		else
		{
			HideAll();
		}
	}
	
	protected override void OnEnable()
	{	
		if (!Application.isPlaying)
		{
			return;
		}

		if (LoadManager.Instance.currentSceneData.levelSettings != null && (LoadManager.Instance.currentSceneData.levelSettings.isCutscene || LoadManager.Instance.currentSceneData.levelSettings.isForDummies))
		{
			HideInstant();
			return;
		}
		
		timesInited = false;
		LevelManager.AddLevelEventListener(LevelEventRecieved);
		UIRoot.AddUIListener(UIRecieved);
		// The widget shows at once when enabled mid-level, meaning a level is loaded and its state
		// is not INVALID, Outro or MainMenu; otherwise showImmediately decides.
		if (LoadManager.Instance.currentSceneData.levelSettings != null && LoadManager.Instance.currentSceneData.levelState != LevelState.INVALID && LoadManager.Instance.currentSceneData.levelState != LevelState.Outro && LoadManager.Instance.currentSceneData.levelState != LevelState.MainMenu)
		{
			ShowAll();
		}
		else
		{
			if (showImmediately)
			{
				ShowAll();
			}
			else
			{
				HideInstant();
			}
		}
	}

	protected override void LevelEventRecieved(object sender, LevelEvent e)
	{
		if (LoadManager.Instance.currentSceneData == null || LoadManager.Instance.currentSceneData.levelSettings == null)		
		{
			HideInstant();
			return;
		}
		
		if (LoadManager.Instance.currentSceneData.levelSettings.isCutscene || LoadManager.Instance.currentSceneData.levelSettings.isForDummies)
		{
			HideInstant();
			return;
		}

		// Level events only show or hide: ready, countdown, game start and replay start show it,
		// and completion hides it. Other event types leave the current state unchanged.
		if (e.type == LevelEvent.Type.LevelReadyToStart || e.type == LevelEvent.Type.IntroCountdownStart)
		{
			ShowAll();
		}
		else if (e.type == LevelEvent.Type.CompleteLevel)
		{
			HideAll();
		}
		else if (e.type == LevelEvent.Type.GameStart || e.type == LevelEvent.Type.ReplayStart)
		{
			ShowAll();
		}
	}

	protected override void UIRecieved(object sender, UIEvent e)
	{
		base.UIRecieved(sender, e);

		if (LoadManager.Instance.currentSceneData == null || LoadManager.Instance.currentSceneData.levelSettings == null)
		{
			return;
		}
		
		if (LoadManager.Instance.currentSceneData.levelSettings.isCutscene)
		{
			HideInstant();
			return;
		}
	}
	
	void Update()
	{		
		
		if (LoadManager.Instance.currentSceneData == null || LoadManager.Instance.currentSceneData.levelSettings == null)
		{
			return;
		}
		
		if (LoadManager.Instance.currentSceneData.levelSettings.isCutscene)
		{
			HideInstant();
			return;
		}
		
		// Read once per frame so CalculateTimes and SetClock work from the same value.
		frameTime = LoadManager.Instance.currentSceneData.levelTimer.GetTime();

		CalculateTimes();
		SetClock();
	}

	private void CalculateTimes()
	{
		if (!timesInited)
		{
			timesInited = true;
			goneOver = false;
			times = new List<TimeAndPlayer>();
			var currentArena = AppStateManager.Instance.GetCurrentArena().arena;
			var bestTime = currentArena.bestArenaPlay;
			var rankTime = currentArena.bestRankPlay;
			var countryTime = currentArena.bestCountryRankPlay;
			var friendTime = currentArena.bestFriendRankPlay;
			// Your best time is skipped when null or infinite; the rank, country and friend plays
			// are added whenever they are not null.
			if (bestTime != null && !float.IsInfinity(bestTime.time))
			{
				times.Add(new TimeAndPlayer("Your best", bestTime.time, RabbitColors.Yellow));
			}
			
			if (rankTime != null)
			{
				times.Add(new TimeAndPlayer(rankTime.user.name, rankTime.time, RabbitColors.White));
			}
			
			if (countryTime != null)
			{
				times.Add(new TimeAndPlayer(countryTime.user.name, countryTime.time, RabbitColors.Orange));
			}
			
			if (friendTime != null)
			{
				times.Add(new TimeAndPlayer(friendTime.user.name, friendTime.time, RabbitColors.Blue));
			}
			
			// Sorted ascending so that the first entry larger than frameTime is the nearest time
			// still ahead.
			times = times.OrderBy(t => t.time).ToList();
		}

		foundTimeOnThisFrame = false;
		if (times.Count == 0)
		{
			current = emptyTimes;
			return;
		}		
		
		// Example: sorted times 30, 45 and 60 with frameTime 40 give 45 as the target. With
		// frameTime 70 no entry is larger, so the fallback below picks 60 and sets goneOver.
		for (var i = 0; i < times.Count; i++)
		{
			if (frameTime < times[i].time)
			{
				current = times[i];
				foundTimeOnThisFrame = true;
				break;
			}
		}

		if (!foundTimeOnThisFrame)
		{
			current = times.Last();
			goneOver = true;
		}
	}
	
	private void SetClock()
	{
		if (LoadManager.Instance.currentSceneData.levelSettings == null)
		{
			HideAll();
			return;
		}

		// Matches the -1 marker of emptyTimes: only the elapsed time is shown, with diff text
		// turned off, in the fallback name and color.
		if (current.time == -1f)
		{
			clockText.SetTime(frameTime);
			clockText.UseDiffText(false, false);
			playerName.text = current.name;
			playerColor.SetColor(current.color);
			clockColor.SetColor(current.color);
			return;
		}

		if (goneOver)
		{
			// Once past every stored time, the clock is compared against the slowest one and
			// tinted red, while the name keeps its own color.
			clockText.SetTimes(frameTime, current.time);
			clockText.UseDiffText(true, false);
			playerName.text = current.name;
			playerColor.SetColor(current.color);
			clockColor.SetColor(RabbitColors.Red);
			return;
		}
		else
		{
			clockText.UseDiffText(true, false);
			clockText.SetTimes(frameTime, current.time);
			playerName.text = current.name;
			clockColor.SetColor(current.color);
			playerColor.SetColor(current.color);
		}
		
	}

	/// <summary>
	/// Always returns false, whatever the base method did.
	/// </summary>
	protected override bool HideAll(float duration = -1f)
	{
		base.HideAll(duration);
		return false;
	}
	
	/// <summary>
	/// One target time with its display name and color, all set by the constructor.
	/// </summary>
	internal struct TimeAndPlayer
	{
		public string name;
		public float time;
		public RabbitColors color;

		public TimeAndPlayer(string inName, float inTime, RabbitColors inColor)
		{
			name = inName;
			time = inTime;
			color = inColor;
		}
	}
}
