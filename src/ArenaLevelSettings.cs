/*
 * Holds a level's arena name and type, plus static timing and try counters shared by all
 * instances.
 */
using UnityEngine;
using System;

public class ArenaLevelSettings : MonoBehaviour
{
	public string levelName = string.Empty;
	public ArenaType arenaType;
    public static DateTime timeStarted;
    public static DateTime timeOfExpiration;
	public static int maxTries = 10;
	public static int currentTry = 1;
}
