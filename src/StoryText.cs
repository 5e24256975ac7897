/*
 * Supplies lists of timed text lines for story sequences, either copied from the inspector array
 * or built from strings with one shared duration, and maps the chosen skin to a name string.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LineHolder
{
	public string line = "";
	public float duration = 1.0f;
}

public class StoryText : MonoBehaviour 
{
	float initialDelay = 1.0f;

	[Space]
	public StorySkinChooser skin;

	[Space]
	public LineHolder[] newList = new LineHolder[3];

	Dictionary<int, string> skinDict = new Dictionary<int, string> () 
	{
		{0, "Blood Baron"},
		{1, "Erik"},
		{2, "Godfather"},
		{3, "Kill Bill"}
	};

	public List<LineHolder> GetLines()
	{
		// The list is new, but its elements are the same LineHolder objects held in newList.
		List<LineHolder> lines = new List<LineHolder>(newList);

		return lines;
	}

	public List<LineHolder> GetArenaLines(int retries)
	{
		List<LineHolder> lines = new List<LineHolder>(newList);
		if (lines.Count > 0) 
		{
			// Since the element is shared, this also rewrites newList[0]; for example, retries 3
			// sets "3 rounds".
			lines [0].line = retries.ToString () + " rounds";
		}
		return lines;
	}

	/// <summary>
	/// The skin enum is cast to int to look up its name; values not in the dictionary return null.
	/// </summary>
	public string GetSkinID()
	{
		string ret;
		skinDict.TryGetValue((int)skin, out ret);
		return ret;
	}

	public static List<LineHolder> GetLineHolderList(List<string> lines, float inDuration)
	{
		List<LineHolder> lineHolderList = new List<LineHolder>();
		foreach(string line in lines)
		{
			LineHolder later = new LineHolder();
			later.line = line;
			later.duration = inDuration;
			lineHolderList.Add(later);
		}

		return lineHolderList;
	}

	public static List<LineHolder> GetEmptyList()
	{
		return GetLineHolderList(new List<string>(), 0f);
	}

	/// <summary>
	/// A countdown of three lines, "3", "2" and "1", each shown for one second.
	/// </summary>
	public static List<LineHolder> GetReplayList()
	{
		float duration = 1.0f;
		List<string> lines = new List<string>()
		{
			"3",
			"2",
			"1",
		};

		return GetLineHolderList(lines, duration);
	}
}
