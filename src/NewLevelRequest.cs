/*
 * Immutable description of a scene to load and how: play mode, empty-route and transition flags,
 * level play mode, replay scope and optional arena, with an optional world number and index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewLevelRequest
{
	public readonly NewScene newScene;
	public readonly int specificWorldNumber;
	public readonly int specificWorldIndex;
	public readonly PlayMode playMode;
	/// <summary>
	/// Both constructors overwrite these initializers, so the defaults that take effect are the
	/// constructor parameters, which are also true.
	/// </summary>
	public readonly bool startEmptyRoute = true;
	public readonly bool showTransitionScreen = true;
	public readonly LevelPlayMode levelPlayMode;
	public readonly RankScope replayScope;
	public readonly StateArena arena;

	public NewLevelRequest(NewScene inNewScene, PlayMode inPlayMode = PlayMode.Solo, bool inStartEmptyRoute = true,
		bool inShowTransitionScreen = true,  LevelPlayMode inLevelPlayMode = LevelPlayMode.Undefined,
		RankScope inReplayScope = RankScope.Global, StateArena inArena = null){
		
		newScene = inNewScene;
		playMode = inPlayMode;
		startEmptyRoute = inStartEmptyRoute;
		showTransitionScreen = inShowTransitionScreen;
		levelPlayMode = inLevelPlayMode;
		replayScope = inReplayScope;
		arena = inArena;
	}

	/// <summary>
	/// Same as the first constructor but also sets the world number and index; the first leaves
	/// both at 0.
	/// </summary>
	public NewLevelRequest(NewScene inNewScene, int worldNumber, int worldIndex, PlayMode inPlayMode = PlayMode.Solo, bool inStartEmptyRoute = true,
		bool inShowTransitionScreen = true,  LevelPlayMode inLevelPlayMode = LevelPlayMode.Undefined,
		RankScope inReplayScope = RankScope.Global, StateArena inArena = null){

		newScene = inNewScene;
		specificWorldNumber = worldNumber;
		specificWorldIndex = worldIndex;
		playMode = inPlayMode;
		startEmptyRoute = inStartEmptyRoute;
		showTransitionScreen = inShowTransitionScreen;
		levelPlayMode = inLevelPlayMode;
		replayScope = inReplayScope;
		arena = inArena;
	}

	/// <summary>
	/// True only when the requested scene is NewScene.MainMenu.
	/// </summary>
	public bool IsMainMenu() {
		if (newScene == NewScene.MainMenu) {
			return true;
		} else {
			return false;
		}
	}
}
