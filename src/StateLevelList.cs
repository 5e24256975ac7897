/*
 * Builds one level record per entry of the static level data, with its name and coin count, and
 * finds levels by id. The list is rebuilt on each Init rather than saved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StateLevelList
{
    private List<StateLevel> levels = null;

    public StateLevelList()
    {
    }

    public void Init()
    {
        levels = new List<StateLevel>();

        foreach (LevelDataEntry lde in Data.GetLevelDataList())
        {
            StateLevel stateLevel = new StateLevel(lde.levelName, lde.coinCount);
            levels.Add(stateLevel);
        }

        if (AppStateManager.DEBUG_MODE)
        {
            DebugInit();
        }
    }

    private void DebugInit()
    {
    }

    public StateLevel GetLevelById(int levelId)
    {
        // Returns the first level with that id, or null.
        return levels.FirstOrDefault(l => l.id == levelId);
    }
}
