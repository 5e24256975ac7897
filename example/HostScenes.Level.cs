// What a level scene holds, made by the host: its LevelSettings with the flags of its level list entry, cameras, start position,
// the player prefab and a tutorial's hint holder; the characters of GhostScene and OpponentScene; the texts of the level's gold
// screen. A level's layout (coins, checkpoints, spikes, carrot) is left to Layout.
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public static partial class HostScenes
{
	/// <summary>Adds a level's layout when its scene loads (the host holds none); cleared by RegisterAll.</summary>
	public static Action<LevelDataEntry> Layout;

	/// <summary>The scene's LevelSettings, tagged so LoadManager finds it; in a level, with the flags of its level list entry (a
	/// multiplayer level is played with friends), its StoryText, its two cameras (ProCamera2D with its fade, which the LevelManager's
	/// CameraManager drives; the normal one the main camera, with the intro's cinematic), the start position, the player, in a level
	/// for dummies the holder of its hints and their canvas, and the layout.</summary>
	static void Settings(LevelDataEntry level)
	{
		GameObject g = Inactive("LevelSettings");
		g.tag = TAGS.LEVEL_SETTINGS;
		var s = g.AddComponent<LevelSettings>();
		if (level != null)
		{
			JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(level), s);
			s.playWithFriends = level.isMultiplayer;
			s.isOnboardingLevel = level.levelName == "onboarding";
			Add(g, typeof(StoryText), 1);
			foreach (string cam in new[] { "NormalCamera", "ReplayCamera" })
			{
				var c = new GameObject(cam) { tag = cam == "NormalCamera" ? "MainCamera" : "Untagged" };
				c.AddComponent<Camera>();
				c.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
				c.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX>();
				if (cam == "NormalCamera") c.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DCinematics>();
				if (cam == "NormalCamera") s.normalCamera = c; else s.replayCamera = c;
			}
			new GameObject("StartPosition") { tag = TAGS.START_POSITION };
			Character("Player", TAGS.PLAYER, typeof(Player)).SetActive(true);
			if (level.isForDummies)
			{
				new GameObject("DummiesHolder").AddComponent<DummiesHolder>();
				Add(Inactive("ForDummiesCanvas"), typeof(ForDummiesCanvas), 1).gameObject.SetActive(true);
			}
			Layout?.Invoke(level);
		}
		g.SetActive(true);
	}

	/// <summary>A character as the player prefab and the ghost and opponent scenes hold it (inactive): body and collider, recorder and
	/// replayer, grapple with its rope, image with animator and skeleton, name plate; a player also its coins and scoring, line drawers
	/// with their renderers, toucher, landing trigger and DEBUG off. Its trail is made from its skin (SetTrail).</summary>
	static GameObject Character(string name, string tag, Type script)
	{
		GameObject g = Inactive(name);
		g.tag = tag;
		foreach (Type t in new[] { typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(ActionRecorder), typeof(ActionReplayer) }) g.AddComponent(t);
		if (script == typeof(Player)) foreach (Type t in new[] { typeof(PlayerCoins), typeof(PlayerScoring), typeof(PlayerWeapon) }) Wire(g.AddComponent(t), 1);
		var c = (Character)g.AddComponent(script);
		c.playerImage = Child(g.transform, "playerImage");
		c.playerImage.AddComponent<Animator>();
		GameObject skeleton = Child(c.playerImage.transform, "skeleton");
		skeleton.AddComponent<SkeletonAnimator>();
		skeleton.AddComponent<MeshRenderer>();
		GameObject hook = Child(g.transform, "grapple");
		c.grapple = hook.AddComponent<Grapple>();
		c.grapple.otherGO = g;
		Carry(hook, Lookups(typeof(Grapple))[""]);
		Wire(c.grapple, 1);
		Wire(c, 2);
		GameObject.DestroyImmediate(c.trail.gameObject);
		c.trail = null;
		if (c is Player p)
		{
			p.DEBUG = false;
			p.lineDrawer.gameObject.AddComponent<LineRenderer>();
			p.circusLineDrawer.gameObject.AddComponent<LineRenderer>();
		}
		return g;
	}

	/// <summary>GOLD_RECIEVED's format texts: their keys, and the one argument each key's placeholder takes until the panel sets it.</summary>
	static void GoldTexts(GoldRecieved gold)
	{
		(gold.adText.translationKey, gold.adBottomText.translationKey, gold.backText.translationKey) =
			("gold_received_ad_text", gold.adBottomTextDefaultFormat, "gold_received_back_text");
		foreach (TranslationTextFormat text in new[] { gold.adText, gold.adBottomText, gold.backText }) text.formatArguments = new List<string> { "0" };
	}
}
