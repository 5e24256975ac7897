/*
 * Keeps the arena schedule and works out which arena counts as current. The list and the last
 * played arena are serializable and are saved inside the app state. The current arena is not
 * saved; SetCurrent recomputes it after ReInit, after SetArenas merges a server list, and when
 * AppStateManager polls start and end times. Changing the last played arena writes the app state
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class StateArenaList
{
    public List<StateArena> arenas;
    public StateArena lastPlayedArena;

    /// <summary>
    /// Not saved, so it is null after loading until SetCurrent runs.
    /// </summary>
    [NonSerialized] StateArena currentArena;

    public StateArenaList()
    {
    }

    public void Init()
    {
        arenas = new List<StateArena>();

        if (AppStateManager.DEBUG_MODE)
        {
            DebugInit();
        }
    }

    public void ReInit()
    {
        if (arenas == null)
        {
            arenas = new List<StateArena>();
        }

        foreach (StateArena arena in arenas)
        {
            arena.ReInit();
        }

        if (lastPlayedArena != null)
        {
            lastPlayedArena.ReInit();
        }

        SetCurrent();
    }

    public void SetLastPlayedArena(StateArena arena)
    {
        lastPlayedArena = arena;
        AppStateManager.Instance.SaveAppState();
    }

    public void RemoveLastPlayedArena()
    {
        lastPlayedArena = null;
        AppStateManager.Instance.SaveAppState();
    }

    /// <summary>
    /// True only when both arenas are set and their ids differ.
    /// </summary>
    public bool IsNewAfterPlayedArena()
    {
        if (lastPlayedArena != null && currentArena != null) 
        {
            return currentArena.id != lastPlayedArena.id;
        }

        return false;
    }

    /// <summary>
    /// Keeps the server order and drops local arenas the server no longer lists. Arenas already
    /// known by id are reused, with only the schedule, level and sequence copied from the server,
    /// so other local fields carry over. Needs arenas set by Init or ReInit first.
    /// </summary>
    public void SetArenas(List<StateArena> ars)
    {
        List<StateArena> resultList = new List<StateArena>();

        foreach (StateArena serverArena in ars)
        {
            bool exists = false;
            foreach (StateArena arena in arenas)
            {
                if (arena.id == serverArena.id)
                {
                    exists = true;
                    arena.startsAt = serverArena.startsAt;
                    arena.endsAt = serverArena.endsAt;
                    arena.level = serverArena.level;
                    arena.sequence = serverArena.sequence;
                    resultList.Add(arena);
                }
            }

            if (!exists)
            {
                resultList.Add(serverArena);
            }
        }

        arenas = resultList;
        SetCurrent();
    }

    private void DebugInit()
    {
    }

    /// <summary>
    /// The loop does not stop at a match, so among arenas whose window contains now, the last in
    /// list order wins, and each match gets UpdateCounts. With none open, it falls back to the last
    /// arena, or null for an empty list. Example: [ended A, open B, future C] gives B; [ended A,
    /// future C] gives C.
    /// </summary>
    public void SetCurrent()
    {
        currentArena = null;
        foreach (StateArena arena in arenas)
        {
            if (arena.startsAt.ToUniversalTime() <= DateTime.UtcNow)
            {
                if (arena.endsAt.ToUniversalTime() >= DateTime.UtcNow)
                {
                    currentArena = arena;
                    currentArena.UpdateCounts(null);
                }
            }
        }

        if (currentArena == null)
        {
            currentArena = arenas.LastOrDefault();
        }
    }

    public StateArena GetCurrentArena()
    {
        return currentArena;
    }

    /// <summary>
    /// Debug-only; returns null otherwise.
    /// </summary>
    public StateArena DebugCreateNewArena()
    {
        if (AppStateManager.DEBUG_MODE)
        {
            StateArena arena = new StateArena();
            arena.level = new StateLevel("Basic Jump1", 0);
            arenas.Add(arena);
            currentArena = arena;

            return arena;
        }

        return null;
    }
}
