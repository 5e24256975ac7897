/*
 * Serializable per-level progress: stars, lock state, cutscene flag and network data. The
 * name-only constructor calls ResetAllData, so the level starts locked with fresh stars and
 * network data.
 */
using System;

[Serializable]
public class LevelDynamicData
{
    public string levelName;
    public LevelStars levelStars;
    public bool locked;
	public bool isCutscene;
	public NetworkLevelBase networkLevelBase = new NetworkLevelBase();

	public LevelDynamicData (string inLevelName, LevelStars inLevelStars, bool inLocked)
	{
		levelName = inLevelName;
		levelStars = inLevelStars;
		locked = inLocked;
	}

	public LevelDynamicData (string inLevelName)
	{
		levelName = inLevelName;
		ResetAllData ();
	}

	public void ResetAllData ()
	{
		levelStars = new LevelStars ();
		locked = true;
		networkLevelBase = new NetworkLevelBase();
    }
}
