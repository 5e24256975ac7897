/*
 * Serializable description of one level: its scene, names, coin count, flags and par times. A
 * level is identified by its world number and index, which Equals compares and IsMainMenu checks
 * for -1 and 0. GetNormalizedScenePath turns the stored asset path into an extension-free path
 * relative to Assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

[Serializable]
public class LevelDataEntry
{
    public string 		scenePath;
    public string 		levelName;
    public string 		displayName;
	public string		screenshotName;
    public int    		coinCount;
    public bool   		isTutorial;
	public bool			isMultiplayer;
	public WinCondition winCondition;
	public int			worldNumber;
	public int			worldIndex;
	public bool			isForDummies;
	public bool			isEmptyLevel;
	public float		parTime;
	public float		allCoinsParTime;


    public LevelDataEntry (string inScenePath, string inLevelName, string inScreenshotName, int inCoinCount,
		bool inIsTutorial, WinCondition inWinCondition, string inDisplayName, bool inIsMultiplayer, int inWorldNumber, int inWorldIndex, bool inIsForDummies, 
		bool inIsEmpty, float inParTime, float inAllCoinsParTime, List<LevelDataEntry> listSoFar)
	{
        scenePath 	= inScenePath;
        levelName 	= inLevelName;
		screenshotName = inScreenshotName;
        coinCount 	= inCoinCount;
        isTutorial 	= inIsTutorial;
		winCondition = inWinCondition;
        displayName = inDisplayName;
		isMultiplayer = inIsMultiplayer;
		worldNumber = inWorldNumber;
		worldIndex = inWorldIndex;
		isForDummies = inIsForDummies;
		isEmptyLevel = inIsEmpty;
		parTime = inParTime;
		allCoinsParTime = inAllCoinsParTime;
	}

	public bool IsMainMenu()
	{
		if (worldNumber == -1 && worldIndex == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Null never counts as equal. Otherwise only world number and index are compared, not names or
	/// paths.
	/// </summary>
	public bool Equals(LevelDataEntry lD)
	{
		if (lD == null)
		{
			return false;
		}

		return Equals(lD.worldNumber, lD.worldIndex);
	}

	public bool Equals(int inWorldNumber, int inWorldIndex)
	{
		return worldIndex == inWorldIndex && worldNumber == inWorldNumber;
	}

	/// <summary>
	/// Removes the first "Assets/" and the extension, so "Assets/Scenes/W1/L3.unity" becomes
	/// "Scenes/W1/L3". An empty result falls back to the active scene's path.
	/// </summary>
	public string GetNormalizedScenePath ()
	{
		string origPath = "Assets/";
		string path = scenePath;
		int index = path.IndexOf(origPath);
		string normPath = index < 0 ? path : path.Remove(index, origPath.Length);

		if (normPath == string.Empty)
		{
			return SceneManager.GetActiveScene().path;
		}

		string fileName = Path.GetDirectoryName(normPath);
		fileName += "/";
		fileName += Path.GetFileNameWithoutExtension(normPath);
		return fileName;
	}
}
