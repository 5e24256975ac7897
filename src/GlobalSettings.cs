/*
 * Holds build-wide constants and applies logging and frame-rate settings at start. It also answers
 * lookups over the serialized skinsArray by spineID or index, wrapping around the ends for next
 * and previous.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GlobalSettings : SingletonBase<GlobalSettings>
{
	public static readonly string gameVersion = "1.0.3";

	public static readonly bool isDebug = false;

	private List<SkinData> skinDataList = new List<SkinData>();

	[ReorderableSkinList(elementNameProperty = "spineID")]
	public SkinDataList skinsArray = new SkinDataList();

	[ReadOnly]
	[SerializeField]
	private List<string> skinNames;

	private void Start()
	{
		// Unity logging stays off while isDebug is false.
		Debug.unityLogger.logEnabled = isDebug;
		QualitySettings.vSyncCount = 0; // VSyncCount = 0 means that vSync is disabled 
		// With vSync off, Unity uses this frame-rate target.
		Application.targetFrameRate = 60;
	}

	public List<SkinData> GetSkinDataList()
	{
		// A new list is returned, so adding or removing items does not change skinsArray.
		List<SkinData> list = new List<SkinData>(skinsArray.Length);
		for (int i = 0; i < skinsArray.Length; i++)
		{
			list.Add(skinsArray[i]);
		}
		return list;
	}

	public void SetSkinNames(List<string> inList)
	{
		skinNames = inList;
	}

	public List<string> GetSkinNames()
	{
		return skinNames;
	}

	public SkinData GetNextSkinData(string currentSkin)
	{
		if (skinsArray == null || skinsArray.Length == 0)
		{
			return null;
		}
		int num = -1;
		// The last matching index wins. For example, with 3 skins and the match at index 2, num
		// becomes 3 and 3 % 3 wraps to index 0; an unknown skin returns the first.
		for (int i = 0; i < skinsArray.Length; i++)
		{
			if (skinsArray[i].spineID == currentSkin)
			{
				num = i;
			}
		}
		if (num == -1)
		{
			return skinsArray[0];
		}
		num++;
		return skinsArray[num % skinsArray.Length];
	}

	public SkinData GetPrevSkinData(string currentSkin)
	{
		if (skinsArray == null || skinsArray.Length == 0)
		{
			return null;
		}
		int num = -1;
		for (int num2 = skinsArray.Length - 1; num2 > -1; num2--)
		{
			if (skinsArray[num2].spineID == currentSkin)
			{
				num = num2;
			}
		}
		if (num == -1)
		{
			return skinsArray[0];
		}
		// The loop runs backwards, so the first matching index wins. Adding Length before
		// subtracting keeps index 0 from going negative, for example (0 + 3 - 1) % 3 = 2.
		return skinsArray[(num + skinsArray.Length - 1) % skinsArray.Length];
	}

	public SkinData GetSkinDataFromSpineID(string spineID)
	{
		if (skinsArray == null || skinsArray.Length == 0)
		{
			return null;
		}
		// Starting at 0 makes an unknown spineID return the first skin, and a later duplicate
		// overrides an earlier one.
		int num = 0;
		for (int i = 0; i < skinsArray.Length; i++)
		{
			if (skinsArray[i].spineID == spineID)
			{
				num = i;
			}
		}
		return skinsArray[num];
	}

	public int GetSelectedSkinListNumber()
	{
		string selectedSkinID = Data.GetSelectedSkinID();
		if (skinsArray == null)
		{
			return 0;
		}
		for (int i = 0; i < skinsArray.Length; i++)
		{
			if (skinsArray[i].spineID == selectedSkinID)
			{
				return i;
			}
		}
		return 0;
	}

	public int GetSkinListNumberFromSpineId(string spineId)
	{
		if (skinsArray == null)
		{
			return 0;
		}
		for (int i = 0; i < skinsArray.Length; i++)
		{
			if (skinsArray[i].spineID == spineId)
			{
				return i;
			}
		}
		return 0;
	}

	public string GetSkinSpineIDFromListNumber(int num)
	{
		if (skinsArray == null)
		{
			return Data.GetDefaultSkinID();
		}
		// The number wraps, so 5 with 3 skins gives index 2.
		int num2 = num % skinsArray.Length;
		return skinsArray[num2].spineID;
	}
}
