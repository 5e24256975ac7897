/*
 * Copies the player's soft currency balance into PlayerPrefs and completes immediately, with no
 * buffering, once the balance reaches goldMax. After enabling, it waits until the preloader allows
 * continuing and a network user is available. It then reads the balance once and reads it again on
 * every currency update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoldCollectedAchievement : AchievementBase
{
    private string prefsKey = "GoldCollected.";
    StateCurrencyType currencyType = StateCurrencyType.Soft;
    private int goldCurrent;
    public int goldMax = 666;
    StateCurrency currency;
    bool addedListener = false;
    public string inID;
    public override void Init()
    {
        iD = inID;
        CheckIfCompleted();
    }

    protected override void CheckIfCompleted(bool showNotificationIfCompleted = false)
    {
        if (PlayerPrefs.GetInt(prefsPrefix + iD, 0) == 2)
        {
            completed = true;
            bufferDone = true;
            AchievementsManager.Instance.UpdateCount();
            return;
        }
        // Progress is the current balance, not a running sum, so spending lowers it; it is stored
        // per iD.
        goldCurrent = PlayerPrefs.GetInt(prefsKey + iD, 0);
        if (goldCurrent >= goldMax)
        {
            // Immediate completion stores status 2 at once, so this achievement is counted without
            // waiting for a level to end.
            CompleteTheAchievementImmediate();
        }
    }

    private void OnEnable()
    {
        StartCoroutine(WaitForNetwork());
    }

    private void OnDisable()
    {
        // addedListener stops a removal when the object is disabled before the wait finished and
        // no listener was added.
        if(currency != null && addedListener)
        {
            currency.RemoveUpdateListener(UpdateCurrency);
        }
    }

    IEnumerator WaitForNetwork()
    {
        yield return new WaitUntil(() => PreloaderManager.canContinue && ZenririoNetworkManager.Instance.IsUserAvailable());
        UpdateCurrency();
        if (currency != null)
        {
            addedListener = true;
            currency.AddUpdateListener(UpdateCurrency);
        }
    }

    public void UpdateCurrency()
    {
        if(currency == null)
        {
            currency = AppStateManager.Instance.GetInventory().GetCurrencyByType(currencyType);
        }
        if (currency != null)
        {
            goldCurrent = currency.amount;
            PlayerPrefs.SetInt(prefsKey + iD, goldCurrent);
            CheckIfCompleted(true);
        }
    }

    public override void ResetProgress()
    {
        base.ResetProgress();
        goldCurrent = 0;
        PlayerPrefs.DeleteKey(prefsKey + iD);
    }
}
