/*
 * Each public method is a button handler that calls into the data, achievement, language or
 * inventory layers, and the handlers that change level locks, saved data or progress then refresh
 * a LevelSelectPanel if one is found.
 */
using System;
using UnityEngine;

/// <summary>
/// Developer buttons: level locks, saved data and progress, achievements, the FPS panel,
/// the language and the wallet.
/// </summary>
public class DebugPanel : UIPanelBase
{
	public void UnlockAllLevels()
	{
		Data.UnlockAllLevels();
		RefreshLevelselect();
	}

	void RefreshLevelselect()
	{
		// FindObjectOfType returns an active instance only; with none, nothing is refreshed.
		LevelSelectPanel levelSelectPanel = GameObject.FindObjectOfType<LevelSelectPanel>();
		if (levelSelectPanel != null)
		{
			levelSelectPanel.RefreshLevelselectList();
		}
	}

	public void DeleteData()
	{
		SingletonBase<AppStateManager>.Instance.Restore();
		RefreshLevelselect();
	}

	public void FlipFpsPanel()
	{
		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowFps));
	}

	public void ResetAchievementsPressed()
	{
		SingletonBase<AchievementsManager>.Instance.ResetAllAchievements();
	}

	public void DeleteProgressTest(bool value)
	{
		// Works as a toggle: true deletes progress, false restores it with UndoProgressDeleted.
		if (value)
		{
			Data.DeleteProgress();
		}
		else
		{
			Data.UndoProgressDeleted();
		}
		RefreshLevelselect();
	}



	public void OnENPressed()
	{
		Language.SetLanguage("EN");
	}

	public void OnHRPressed()
	{
		Language.SetLanguage("HR");
	}

	public void OnGetHelium()
	{
		AddCurrency(StateCurrencyType.Hard, 100);
	}
	public void OnGetCoins()
	{
		AddCurrency(StateCurrencyType.Soft, 1000);
	}

	void AddCurrency(StateCurrencyType type, int amount)
	{
		StateInventory inventory = SingletonBase<AppStateManager>.Instance.GetInventory();
		// Read-modify-write: the API form of the balance is raised and written back whole, e.g.
		// 250 helium plus 100 gives 350.
		ApiStructures.Currency currency = inventory.GetCurrencyByType(type).GetApiCurrency();
		currency.amount += amount;
		inventory.SetCurrency(currency);
	}


}
