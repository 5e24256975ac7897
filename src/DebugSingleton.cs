/*
 * Polls the keyboard every frame and maps developer shortcuts onto other singletons. The shortcuts
 * log lifecycle snapshots and achievement data, flip the static input-disable flags, inject an
 * empty Firebase message, send the Router to named panels, switch language, and send fade or XP
 * overlay events to UIRoot. Each check is its own if, so several shortcuts can fire in the same
 * frame. The Ctrl shortcuts pair GetKeyDown on the letter with GetKey on LeftControl, so Control
 * must already be held when the letter goes down.
 */
using System;
using Firebase.Messaging;
using UnityEngine;

public class DebugSingleton : SingletonBase<DebugSingleton>
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.L) && Input.GetKey(KeyCode.LeftControl))
		{
			// Snapshots come from the LevelLifecycleManager component on the EventManager object;
			// Ctrl+K below reads the MenuLifecycleManager on that same object.
			Debug.Log(MultipleObjectsOnSingleton<EventManager, LevelLifecycleManager>.Instance.GetSnapshots());
		}
		if (Input.GetKeyDown(KeyCode.K) && Input.GetKey(KeyCode.LeftControl))
		{
			Debug.Log(MultipleObjectsOnSingleton<EventManager, MenuLifecycleManager>.Instance.GetSnapshots());
		}
		if (Input.GetKeyDown(KeyCode.U) && Input.GetKey(KeyCode.LeftControl))
		{
			// These flags are static, so each press flips the state for every reader of
			// InputManager until the next press.
			InputManager.uiInputDisabled = !InputManager.uiInputDisabled;
		}
		if (Input.GetKeyDown(KeyCode.P) && Input.GetKey(KeyCode.LeftControl))
		{
			InputManager.playerInputDisabled = !InputManager.playerInputDisabled;
		}
		if (Input.GetKeyDown(KeyCode.M))
		{
			Debug.LogError("sending fake firebase message");
			// An empty message is handed straight to the network manager's receive handler with a
			// null sender, as if the messaging service had delivered it.
			FirebaseMessage message = new FirebaseMessage();
			MessageReceivedEventArgs e = new MessageReceivedEventArgs(message);
			SingletonBase<ZenririoNetworkManager>.Instance.OnMessageReceived(null, e);
		}
		if (Input.GetKeyDown(KeyCode.M) && Input.GetKey(KeyCode.LeftControl))
		{
			// This check only adds LeftControl to the M test, so Ctrl+M also enters the M block
			// above and sends the fake message in the same frame.
			SingletonBase<AppStateManager>.Instance.GetNotificationList().debugShowEmptyList = !SingletonBase<AppStateManager>.Instance.GetNotificationList().debugShowEmptyList;
			Debug.LogError("showEmptylist:" + SingletonBase<AppStateManager>.Instance.GetNotificationList().debugShowEmptyList);
		}

		if (Input.GetKeyDown(KeyCode.F1))
		{
			SingletonBase<Router>.Instance.StartRoute("PLAY_PANEL");
		}
		if (Input.GetKeyDown(KeyCode.F2))
		{
			SingletonBase<Router>.Instance.StartRoute("DEATH_PANEL");
		}
		if (Input.GetKeyDown(KeyCode.F3))
		{
			SingletonBase<Router>.Instance.StartRoute("DEATH_PANEL_ALTERNATE");
		}
		if (Input.GetKeyDown(KeyCode.F4))
		{
			SingletonBase<Router>.Instance.StartRoute("MAIN_PANEL");
		}
		if (Input.GetKeyDown(KeyCode.F7))
		{
			SingletonBase<Router>.Instance.StartRoute("ARENA_MAIN");
		}
		if (Input.GetKeyDown(KeyCode.F8))
		{
			SingletonBase<Router>.Instance.StartRoute("ARENA_PLAY_PANEL");
		}
		if (Input.GetKeyDown(KeyCode.F9))
		{
			// F9 and F10 open the same lootbox panel and differ only in the boolean passed to
			// LootboxRecievedParams.
			SingletonBase<Router>.Instance.StartRoute("LOOTBOX_RECIEVED", new LootboxRecievedParams(new XPParams(), true));
		}
		if (Input.GetKeyDown(KeyCode.F10))
		{
			SingletonBase<Router>.Instance.StartRoute("LOOTBOX_RECIEVED", new LootboxRecievedParams(new XPParams(), false));
		}
		if (Input.GetKeyDown(KeyCode.F11))
		{
			SingletonBase<Router>.Instance.StartRoute("DAILY_REWARD_PANEL");
		}
		if (Input.GetKeyDown(KeyCode.F12))
		{
			SingletonBase<Router>.Instance.StartRoute("USER_DETECTED_PANEL");
		}
		if (Input.GetKeyDown(KeyCode.F5))
		{
			Language.SetLanguage("EN");
		}
		if (Input.GetKeyDown(KeyCode.F6))
		{
			Language.SetLanguage("HR");
		}
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn));
		}
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
		}
		if (Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.LeftControl))
		{
			Debug.Log("Timescale:" + Time.timeScale);
		}

		if (Input.GetKeyDown(KeyCode.F) && Input.GetKey(KeyCode.LeftControl))
		{
			Debug.Log("LevelPlayMode:" + SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode);
		}
		if (Input.GetKeyDown(KeyCode.PageUp))
		{
			foreach (AchievementBase achievement in SingletonBase<AchievementsManager>.Instance.GetAchievementList())
			{
				Debug.Log("Ach: |title" + achievement.GetTitle() + " |subtitl:" + achievement.GetSubTitle() + " |desc:" + achievement.GetDescription() + " |rarity:" + achievement.GetRarity()
				          + " |compl:" + achievement.Completed());
			}
		}
		if (Input.GetKeyDown(KeyCode.C) && Input.GetKey(KeyCode.LeftControl))
		{
			// Worked numbers: 10 current XP plus 247 gained gives 257, which passes the 200
			// next-level limit but stays below the 700 limit after it.
			XPParams xpParams = new XPParams();
			xpParams.currentLevelLimit = 0;
			xpParams.nextLevelLimit = 200;
			xpParams.nextNextLevelLimit = 700;
			xpParams.xpCurrent = 10;
			xpParams.xpGained = 247;
			xpParams.nextLevelNumber = 10;
			// Three achievement overlays surround one XP event, and all are sent in a single
			// frame, so several overlay events reach UIRoot back to back.
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowAchievementCompleted, new AchievementOverlayParam()));
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowXp, xpParams));
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowAchievementCompleted, new AchievementOverlayParam()));
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowAchievementCompleted, new AchievementOverlayParam()));
		}
		if (Input.GetKeyDown(KeyCode.V) && Input.GetKey(KeyCode.LeftControl))
		{
			XPParams bigXpParams = new XPParams();
			bigXpParams.currentLevelLimit = 0;
			bigXpParams.nextLevelLimit = 200;
			bigXpParams.nextNextLevelLimit = 700;
			bigXpParams.xpCurrent = 10;
			// 10 plus 2471 gives 2481, far beyond even nextNextLevelLimit (700), unlike the Ctrl+C
			// case.
			bigXpParams.xpGained = 2471;
			bigXpParams.nextLevelNumber = 10;
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowXp, bigXpParams));
		}
	}
}
