/*
 * Tracks the user's skins and which one is selected, sending selection changes to the server
 * through apiUserSkin.PutUserSkin and then saving app state and notifying listeners. SetSkins and
 * ReInit both run CheckSelected, which rebuilds the selection from the skins' own selected flags.
 * Because selectedSkin is not serialized, that rebuild is what restores it. SelectSkin changes the
 * selection only after the server reports success.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

[Serializable]
public class StateUserSkinList
{
	public List<StateUserSkin> userSkins;
	[NonSerialized]
	public StateUserSkin selectedSkin;

	[field: NonSerialized]
	private event Action OnSkinSelectionChange;
	[field: NonSerialized]
	private event Action OnNewSkins;

	public void AddSkinChangeListener(Action listener)
	{
		OnSkinSelectionChange += listener;
	}

	public void RemoveSkinChangeListener(Action listener)
	{
		OnSkinSelectionChange -= listener;
	}

	public void AddNewSkinsListener(Action listener)
	{
		OnNewSkins += listener;
	}

	public void RemoveNewSkinsListener(Action listener)
	{
		OnNewSkins -= listener;
	}

	void OnSkinSelectChange()
	{
		if (OnSkinSelectionChange != null)
		{
			OnSkinSelectionChange();
		}
	}

	void OnNewSkinsChange()
	{
		if (OnNewSkins != null)
		{
			OnNewSkins();
		}
	}

	public void Init()
	{
		userSkins = new List<StateUserSkin>();

		if (AppStateManager.DEBUG_MODE)
		{
			DebugInit();
		}
	}

	private void CheckSelected()
	{
		// When several skins carry the flag, the last one in list order wins; when none does, the
		// earlier selectedSkin is kept.
		foreach (var skin in userSkins)
		{
			if (skin.selected)
			{
				selectedSkin = skin;
			}
		}

		//Check if a skin is currently selected
		if (selectedSkin != null)
		{
			selectedSkin.selected = true;
			//Update your selected skin
			SingletonBase<ZenririoNetworkManager>.Instance.apiUserSkin.PutUserSkin((skin, success) =>
			{
				Debug.Log(success);

				//apply and refresh edited skin
				SingletonBase<AppStateManager>.Instance.SaveAppState();
				OnSkinSelectChange();
			}, selectedSkin);
		}
	}

	public int GetUnlockedSkinCount()
	{
		return userSkins.Count(us => us.IsUnlocked());
	}

	public string GetRandomSkinName()
	{
		if(userSkins != null && userSkins.Count > 0)
        {
			var skins = userSkins.Select(u => u.skin.name).ToList();
			// UnityEngine.Random.Range with int arguments excludes the upper bound, so with 3
			// skins the index is 0, 1 or 2.
			int randSkin = UnityEngine.Random.Range(0, skins.Count);

			return skins[randSkin];
		} else
        {
			// With no user skins, a spine id from the global skin data list is returned in place
			// of a skin name.
			var skins = SingletonBase<GlobalSettings>.Instance.GetSkinDataList().Select(s => s.spineID).ToList();
			int randSkin = UnityEngine.Random.Range(0, skins.Count);

			return skins[randSkin];
		}
	}

	public void SelectSkin(StateUserSkin skin, Action onSuccess = null, Action onFailure = null)
	{
		// Locked skins are ignored without calling either callback.
		if (!skin.IsUnlocked())
		{
			return;
		}

        // A copy flagged as selected is sent, so the local skin and the current selection stay
        // unchanged until the server confirms.
        StateUserSkin inApiSkin = new StateUserSkin();
		inApiSkin.Fill(skin.GetApiUserSkin());
		inApiSkin.selected = true;

		//Update your selected skin
		SingletonBase<ZenririoNetworkManager>.Instance.apiUserSkin.PutUserSkin((sk, success) =>
        {
			if (success)
			{
				if (selectedSkin != null)
				{
					selectedSkin.selected = false;
				}

				selectedSkin = skin;
				selectedSkin.selected = true;

				Debug.Log(success);

				//apply and refresh edited skin
				SingletonBase<AppStateManager>.Instance.SaveAppState();
				OnSkinSelectChange();

				if (onSuccess != null)
				{
					onSuccess();
				}
			} else
            {
				if (onFailure != null)
				{
					onFailure();
				}
			}
		}, inApiSkin);		
	}

	public void UpdateSkin(StateUserSkin skin)
	{
		// Only the parts are copied onto the stored skin found by name.
		var s = GetSkin(skin.skin.name);
		s.parts = skin.parts;
	}

    public StateUserSkin GetSkin(string skinName)
    {
        return userSkins.FirstOrDefault(skin => skin.skin.name == skinName);
    }

	public StateSkin GetSkinBySkinId(int skinId)
	{
		var userSkin = userSkins.FirstOrDefault(skin => skin.skin.id == skinId);
		if (userSkin != null)
		{
			return userSkin.skin;
		}

		return null;
	}

	public string GetSkinName(StateSkin skin)
    {
		foreach(var s in userSkins)
        {
			if(s.skin.id == skin.id)
            {
				return s.skin.name;
            }
        }

		// Returned when no user skin has the given skin's id.
		return string.Empty;
	}

	private void DebugInit()
	{

	}

	public void ReInit()
    {
		CheckSelected();
	}

	public void SetSkins(List<StateUserSkin> skins)
    {
        userSkins = skins;
		CheckSelected();
		OnNewSkinsChange();
	}
}
