/*
 * Pushes a list of times and one shared comparison time into the ArenaRunTimeEntry rows. Every
 * setter and Start call RenderTimes, which fills row i from times[i] and bolds the row that holds
 * the last time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRunTimeTable : MonoBehaviour {

	public float compareTime;

	public List<ArenaRunTimeEntry> timeEntries = new List<ArenaRunTimeEntry>();

	List<float> times = new List<float>();

	public void SetCompareTime(float inCompareTime)
	{
		compareTime = inCompareTime;

		RenderTimes();
	}

	public void SetTimes(List<float> inTimes)
	{
		times = inTimes;

		RenderTimes();
	}

	public void SetTimesAndCompareTime(float inCompareTime, List<float> inTimes)
	{
		compareTime = inCompareTime;
		times = inTimes;

		RenderTimes();
	}

	void RenderTimes()
	{
		for(int i = 0; i < times.Count; i++)
		{
			// timeEntries needs at least as many rows as times has values.
			timeEntries[i].SetTimes(times[i], compareTime);


			if(i == times.Count - 1)
			{
				timeEntries[i].Accentuate();
			}
		}
	}

	void Start ()
	{
		RenderTimes();
	}
}
