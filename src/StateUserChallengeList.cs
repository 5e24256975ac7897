/*
 * Holds the user's challenge list, which SetChallenges replaces wholesale. A challenge whose
 * status flag is true counts as active, and the first such one in list order is returned.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class StateUserChallengeList
{
	public List<StateUserChallenge> challenges;

	public void Init()
	{
		challenges = new List<StateUserChallenge>();

		if (AppStateManager.DEBUG_MODE)
		{
			DebugInit();
		}
	}

	private void DebugInit()
	{
	}

	public void SetChallenges(List<StateUserChallenge> inChallenges)
	{
		challenges = inChallenges;	
	}

	public bool IsChallengeAvailable()
	{
		return challenges.FirstOrDefault(c => c.status) != null;
	}

	public StateUserChallenge GetActiveChallenge()
	{
		return challenges.FirstOrDefault(c => c.status);
	}
}
