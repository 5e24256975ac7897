/*
 * Unity component holding one level's inspector-set configuration: mode flags, timer, music,
 * camera, intro and delay values and two string lists. Its only logic is returning the private win
 * condition.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
	/// <summary>
	/// Private but serialized, so it is set in the inspector and read through GetWinCondition.
	/// </summary>
	[SerializeField] private WinCondition winCondition;

	public bool isMultiplayer;

	public string levelName;
	public string displayName;
	public bool isBattle;
	public bool isTutorial;
	public bool showTutorialLine;

	public TimerType timerType;
	public float levelTimeLimit = 180.0f;

	public float musicVolume = 1f;
	public float musicFadeDuration = 2f;

	public float musicPitch = 1f;
	public float musicPitchTweenDuration = 2f;

	public float cameraWeightDrop = 0.3f;
	/// <summary>
	/// Public fields are serialized regardless; HideInInspector only removes this one from the
	/// inspector, so it keeps 0.3 unless set from code or serialized data.
	/// </summary>
	[HideInInspector] public float cameraWeightTransitionDuration1 = 0.3f;

	public float parTime = 10.0f;
	public float allCoinsParTime = 50.0f;

    [Space]
	public bool playAgainstOwnGhost;

	public float winDelay_ = 1.0f;

	public float winTimescale = 0.3f;

	public float deathDelay;

	public float deathTimescale = 0.3f;

	public float introTweenTimeFromCarrotToPlayer = 3.0f;

	public float opponentCameraWeightX = 0.2f;
	public float opponentCameraWeightY = 0.2f;

    [Space]
    public bool switchCameras;
	public GameObject normalCamera;
	public GameObject replayCamera;
    [Space]
    public bool isEmptyLevel;
    [Space]
    public bool isCutscene;
    [Space]
    public bool isForDummies;
    [Space]
    public bool isOnboardingLevel;
    [Space]
    public bool playWithFriends;
    public int playWithFriendsCount = 5;
    [Space]
    public List<string> newLevelList = new List<string>() { "3", "2", "1" };
    [Space]
    public float introPauseRepeatLevel = 0.25f;
	public List<string> repeatLevelList = new List<string>() { "2", "1" };

    [Space]
    public int checkpointDeathsLimit = 5;

    public WinCondition GetWinCondition() {
        return winCondition;
    }
}
