/*
 * Picks the first screen once the main menu scene starts. It counts the app start, waits a few
 * frames for the UI root and for PreloaderManager to allow continuing, and shows the failure panel
 * if server sync failed. For a known user it first handles a notification the app was opened from.
 * It then chooses among first-time skin selection, an arena completion panel, a Facebook connect
 * prompt and the main menu. Without a user it resets local progress and loads the onboarding
 * level.
 */
using System;
using System.Collections;
using UnityEngine;
using Firebase.Messaging;

public class MainMenuLoader : MonoBehaviour
{
    public int facebookFirstAskAppStarts = 2;
    public int facebookNextAskAppStarts = 12;

    public IEnumerator Start()
    {

        Data.IncreaseNumberOfAppStarts();
        UITransitionCanvas.panicButtonEnabled = false;
        yield return null;
        yield return null;
        yield return null;
        yield return new WaitWhile(() => SceneSingletonBase<UIRoot>.Instance == null);
        // Waits for canContinue with a 10 second realtime limit passed to the helper. After that,
        // only hasFailed decides whether the failure panel is shown.
        yield return new WaitUntilWithTimeoutRealtime(() => PreloaderManager.canContinue, 10f);

        if (PreloaderManager.hasFailed)
        {
            SingletonBase<Router>.Instance.StartRoute("FAILURE_PANEL", new FailurePanelParams() { fromRoute = "MAIN_MENU_LOADER" });
            yield break;
        }

        yield return UITransitionCanvas.WaitForFadeIn();

        if (SingletonBase<ZenririoNetworkManager>.Instance.IsUserAvailable())
        {
            if (SingletonBase<ZenririoNetworkManager>.Instance.DidOpenFromNotification())
            {
                // The notification is read and then consumed before any action, so the consume
                // call runs even when the action ends the coroutine early below.
                FirebaseMessage m = SingletonBase<ZenririoNetworkManager>.Instance.GetOpenNotification();
                SingletonBase<ZenririoNetworkManager>.Instance.ConsumeNotifiactionOpening();

                if (m != null && m.Data != null)
                {
                    StateNotificationList list = SingletonBase<AppStateManager>.Instance.GetNotificationList();
                    if (m.Data.ContainsKey("id") && list != null)
                    {
                        int notificationId;
                        // A numeric id that is found in the notification list selects that stored
                        // notification. A non-numeric or unknown id falls back to a notification
                        // built from the message itself.
                        StateNotification notification = Int32.TryParse(m.Data["id"], out notificationId) ? list.GetNotificationById(notificationId) : null;
                        if (notification == null)
                            notification = new StateNotification(m);
                        // When the action returns true, the open is logged, the notification is
                        // marked read, and the coroutine ends without starting any route.
                        // Otherwise the normal route choice below runs.
                        if (notification.OnNotificationAction())
                        {
                            ApiAnalytic.AnalyticEventBasic evt;
                            evt = new ApiAnalytic.AnalyticEventBasic();
                            evt.parameters.product_id = notification.id.ToString();
                            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("notification_open", evt, true);
                            notification.MarkAsRead((s) => { });
                            MainPanel.HidePreloadStuff();
                            yield break;
                        }
                    }
                    else
                    {
                        StateNotification notification = new StateNotification(m);
                        if (notification.OnNotificationAction())
                        {
                            ApiAnalytic.AnalyticEventBasic evt;
                            evt = new ApiAnalytic.AnalyticEventBasic();
                            evt.parameters.product_id = notification.id.ToString();
                            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddBasicEvent("notification_open", evt, true);
                            notification.MarkAsRead((s) => { });
                            MainPanel.HidePreloadStuff();
                            yield break;
                        }
                    }
                }
            }

            // When a first-time skin choice is stored, the main menu route starts only from the
            // callback of FirstTimeSelectSkin, which also clears the stored choice.
            if (Data.GetFirstTimeSkinSelection() != string.Empty)
            {
                SingletonBase<ZenririoNetworkManager>.Instance.FirstTimeSelectSkin(Data.GetFirstTimeSkinSelection(), () =>
                {
                    SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
                    Data.SetFirstTimeSkinSelection(string.Empty);
                });
            }
            else if (SingletonBase<AppStateManager>.Instance.GetArenaList().IsNewAfterPlayedArena())
            {
                SingletonBase<Router>.Instance.StartRoute("ARENA_COMPLETED_PANEL");
                SingletonBase<AppStateManager>.Instance.GetArenaList().RemoveLastPlayedArena();
            }
            else if ((Data.GetNumberOfAppStarts() == 2 || Data.GetNumberOfAppStarts() % 12 == 0) && !Data.GetFacebookState())
            {
                SingletonBase<Router>.Instance.StartRoute("CONNECT_FACEBOOK_PANEL");
            }
            else
            {
                SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
            }
        }
        else
        {
            // With no user available, the counters and achievements are reset. The onboarding
            // level then loads in Solo without the empty route.
            Data.SetNumberOfAppStarts(1);
            SingletonBase<AchievementsManager>.Instance.ResetAllAchievements();
            Data.SetCarrots(0);
            Data.SetDeaths(0);
            Data.SetRespawn(0);
            Data.SetFirstTutorialFinished(false);
            LevelDataEntry p = Data.GetLevelDataEntry("onboarding");
            LoadManager.Instance.LoadSpecificLevel(p.worldNumber, p.worldIndex, PlayMode.Solo, false);
        }
    }
}
