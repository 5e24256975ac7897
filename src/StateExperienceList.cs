/*
 * Holds experience entries in memory and looks them up by type or by boost number. SetExperiences
 * replaces the whole list. The class is not marked serializable and is not part of the saved app
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StateExperienceList
{
    public List<StateExperience> experiences;

    public StateExperienceList()
    {
    }

    public void Init()
    {
        experiences = new List<StateExperience>();

        if (AppStateManager.DEBUG_MODE)
        {
            DebugInit();
        }
    }

    private void DebugInit()
    {
    }

    public void SetExperiences(List<StateExperience> inExperience)
    {
        experiences = inExperience;
    }

    /// <summary>
    /// Returns the first match, or null when none matches.
    /// </summary>
    public StateExperience GetExperienceByType(StateExperienceType type)
    {
        return experiences.FirstOrDefault(e => (e.type == type));
    }

    public StateExperience GetExperienceBoostByNumber(int number)
    {
        return experiences.FirstOrDefault(e => (e.type == StateExperienceType.Boost && e.boostNumber == number));
    }
}
