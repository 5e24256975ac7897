/*
 * Shows the results at the end of an arena run and offers the way out of it. PreShow switches the
 * UI canvas to screen space, logs a full-finish analytic, then fills five time entries from the
 * current arena's last play, own best play and global, country and friend best plays. It also
 * shows a refund button, with ticket or coin art, while the arena's playCount is below 2.
 * OnContinue and OnRefund both end by starting the ARENA_MAIN route inside a
 * WaitForFadeInAutonomous callback. OnRefund first stops the level and plays a video ad, and a
 * one-shot flag guards it.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ArenaSummaryPanel : UIPanelBase
{
    public ArenaTimeEntry myBestRun;
    /// <summary>
    /// Like myBestRun, this entry is compared against the global best time rather than against the
    /// player's own best.
    /// </summary>
    public ArenaTimeEntry myLastRun;

    public ArenaTimeEntry bestRun;
    public ArenaTimeEntry bestCountryRun;
    public ArenaTimeEntry bestFriendRun;

    public GameObject refundTicketImage;
    public GameObject refundCoinImage;

    public TextMeshProUGUI refundText;
    public GameObject refundButton;

    /// <summary>
    /// Cached by PreShow. The ad callback in OnRefund reads serverPlay and currencyType from it, so
    /// PreShow must have run before a refund press.
    /// </summary>
    public StateArena currentArena;

    /// <summary>
    /// Set by the first OnRefund and not cleared anywhere in this class, so a double tap on the
    /// refund button shows only one ad.
    /// </summary>
    private bool alreadyClickedRefund = false;

    /// <summary>
    /// The \n splits each label over two lines. PreShow picks one by the arena's currency type.
    /// </summary>
    private string refundTicket = "REFUND\nTHE TICKET";
    private string refundCoin = "REFUND\nCOINS";

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
        PreShowStaticStuff();

        // Sent on every PreShow of this panel, before any of the time entries are filled.
        MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.SendArenaAnalytic(ArenaAnalyticType.FullFinish);

        ArenaPlayerNameAndTime last = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.lastArenaPlay);

        ArenaPlayerNameAndTime mine = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestArenaPlay);

        ArenaPlayerNameAndTime globalBest = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestRankPlay);

        ArenaPlayerNameAndTime countryBest = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestCountryRankPlay);

        ArenaPlayerNameAndTime friendBest = ArenaPlayerNameAndTime.SetNameAndTime(
            SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena.bestFriendRankPlay);

        // The player's own entries get (own time, global best time). Each ranking entry below gets
        // (its time, player's best time, its holder's name).
        myLastRun.SetTimes(last.time, globalBest.time);
        myBestRun.SetTimes(mine.time, globalBest.time);
        bestRun.SetTimesWithPlayer(globalBest.time, mine.time, globalBest.name);
        bestCountryRun.SetTimesWithPlayer(countryBest.time, mine.time, countryBest.name);
        bestFriendRun.SetTimesWithPlayer(friendBest.time, mine.time, friendBest.name);

        // Kept in a field so OnRefund can use the same arena later.
        currentArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena;

        // Example: playCount 0 or 1 shows the refund offer, and playCount 2 or more hides it.
        if (currentArena.playCount < 2)
        {
            refundButton.SetActive(true);
            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddAdEvent("arena_refund", false);
            // Only ArenaTicket gets the ticket art and text. Every other currency type falls
            // through to the coin variant.
            if (currentArena.currencyType == StateCurrencyType.ArenaTicket)
            {
                refundTicketImage.SetActive(true);
                refundCoinImage.SetActive(false);
                refundText.text = refundTicket;
            }
            else
            {
                refundTicketImage.SetActive(false);
                refundCoinImage.SetActive(true);
                refundText.text = refundCoin;
            }
        }
        else
        {
            refundButton.SetActive(false);
        }
        yield break;
    }

    public void OnContinue()
    {
        // The analytic is sent at once. The route change waits in the fade callback.
        MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.SendArenaAnalytic(ArenaAnalyticType.RegularExit);
        UITransitionCanvas.WaitForFadeInAutonomous(() =>
        {
            SingletonBase<Router>.Instance.StartRoute("ARENA_MAIN");
        });
    }

    public void OnRefund()
    {
        if (alreadyClickedRefund)
        {
            return;
        }

        alreadyClickedRefund = true;

        // The level is stopped before the ad starts, so it does not keep running behind the video.
        LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StopLevel));

        // Only a watched video sends the refund event; the panel leaves to ARENA_MAIN either way.
        SingletonBase<AdsManager>.Instance.ShowVideo((success) =>
        {
            if (success)
                SingletonBase<ZenririoNetworkManager>.Instance.apiEvent.SendEvent((s) => { Debug.Log(s); }, ApiEvent.EventType.ArenaRefundVideoWatch, currentArena.serverPlay, currentArena.currencyType);
            // Sent whether or not the video succeeded.
            MultipleObjectsOnSingleton<LevelManager, ArenaLevelManager>.Instance.SendArenaAnalytic(ArenaAnalyticType.VideoWatchExit);
            UITransitionCanvas.WaitForFadeInAutonomous(() =>
            {
                SingletonBase<Router>.Instance.StartRoute("ARENA_MAIN");
            });
            SoundManager.Play(SoundEventType.ArenaMusicInfo);
        }, "arena_refund");
    }
}
