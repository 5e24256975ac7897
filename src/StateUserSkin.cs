/*
 * Records how many parts of one skin the player owns and whether it is selected, and wraps a
 * StateSkin built through StateSkin.CreateFromSkin.
 */
using UnityEngine;

[System.Serializable]
public class StateUserSkin
{
	public int id;
	public int parts;
	public bool selected;
	public StateSkin skin;

	public StateUserSkin ()
	{
		Init ();
	}

	#region Init

	void Init ()
	{
		if (AppStateManager.DEBUG_MODE) {
			DebugInit ();
		}
	}

	void DebugInit ()
	{
    
	}

  #endregion

  #region Setters

  public void Fill (ApiStructures.UserSkin u)
	{
		id = u.id;
		parts = u.parts;
		selected = u.selected;
		skin = StateSkin.CreateFromSkin (u.skin);
	}

	public ApiStructures.UserSkin GetApiUserSkin ()
	{
		ApiStructures.UserSkin us = new ApiStructures.UserSkin ();
		us.id = id;
		us.parts = parts;
		us.selected = selected;
		us.skin = skin.GetApiSkin ();
		return us;
	}

	public static StateUserSkin CreateFromUserSkin (ApiStructures.UserSkin u)
	{
		StateUserSkin e = new StateUserSkin ();
		e.Fill (u);
		return e;
	}	

	#endregion

	#region Getters

	/// <summary>
	/// Unlocked only on an exact match: 10 of 10 parts is true, while 9 of 10, or any count above
	/// partsCount, is false.
	/// </summary>
	public bool IsUnlocked ()
	{
		return parts == skin.partsCount;
	}	
	
	#endregion
}
