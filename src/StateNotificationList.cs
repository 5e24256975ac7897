/*
 * Holds the player's notifications together with the server's paging metadata, and tells listeners
 * when the list is replaced or extended. Fill, and UpdateNotificationList with reinitialize set,
 * raise the reinitialized event. An appended page, or a change to a notification already in the
 * list, raises the updated event. GetFilteredList decides what the game shows, and
 * AreThereUnreadMessages checks only that filtered set. GetNextPage compares the entry count with
 * the page metadata before requesting the following page from the network manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Facebook.Unity;

public class StateNotificationList
{
    #region EVENTS

    /// <summary>
    /// Marked NonSerialized, so serializers that honor the attribute leave listeners out.
    /// </summary>
    [field : NonSerialized]
    private event Action<StateNotificationList> OnListUpdated;
    [field : NonSerialized]
    private event Action<StateNotificationList> OnListReinitialized;

    public void AddListUpdateListener(Action<StateNotificationList> listener)
    {
        OnListUpdated += listener;
    }
	
    public void RemoveListUpdatedListener(Action<StateNotificationList> listener)
    {
        OnListUpdated -= listener;
    }
    
    public void AddListReinitializedListener(Action<StateNotificationList> listener)
    {
        OnListReinitialized += listener;
    }
	
    public void RemoveListReinitializedListener(Action<StateNotificationList> listener)
    {
        OnListReinitialized -= listener;
    }
    
    private void SendOnListUpdated(StateNotificationList play)
    {
        Action<StateNotificationList> unlockHandler = OnListUpdated;
        if (unlockHandler != null)
        {
            unlockHandler(play);
        }
    }
    
    private void SendOnListReinitialized(StateNotificationList play)
    {
        Action<StateNotificationList> unlockHandler = OnListReinitialized;
        if (unlockHandler != null)
        {
            unlockHandler(play);
        }
    }

    #endregion

    public int total_pages;
    public int total_entries;
    public int page_size;
    public int page_number;
    
    public List<StateNotification> notifications = null;
    public void Init()
    {
        notifications = new List<StateNotification>();

        if (AppStateManager.DEBUG_MODE)
            DebugInit();
    }

    void DebugInit()
    {
    }

    /// <summary>
    /// Replaces the list outright with one StateNotification per API entry, so notifications
    /// already loaded are discarded. It then raises the reinitialized event.
    /// </summary>
    public void Fill(ApiStructures.NotificationResponse notificationResponse)
    {
        this.total_pages = notificationResponse.meta.total_pages;
        this.total_entries = notificationResponse.meta.total_entries;
        this.page_number = notificationResponse.meta.page_number;
        this.page_size = notificationResponse.meta.page_size;
        
        this.notifications = new List<StateNotification>();
        foreach(ApiStructures.Notification n in notificationResponse.notifications){
            StateNotification sn = new StateNotification();
            sn.Fill(n);
            this.notifications.Add(sn);
        }

        SendOnListReinitialized(this);
    }

    public List<StateNotification> GetNotificationsByType(StateNotificationType notificationType) {
        return notifications.FindAll(r => r.type == notificationType);
    }

    /// <summary>
    /// Raises the updated event only when a notification with the same id is already in the list.
    /// The passed object itself is not stored.
    /// </summary>
    public void TriggerUpdateFromNotification(StateNotification notif)
    {
        bool someThingChanged = false;
        if (notifications.Exists(n => n.id == notif.id))
        {
            someThingChanged = true;
        }

        if (someThingChanged)
            SendOnListUpdated(this);
    }
	
    /// <summary>
    /// Paging metadata is always taken from the new list. Entries whose id is already present are
    /// skipped, so the stored object is kept and the newer copy's content is not applied. With
    /// reinitialize, the list is cleared first, so every new entry is added.
    /// </summary>
    public void UpdateNotificationList(StateNotificationList newList, bool reinitialize = false)
    {
        if (newList == null || newList.notifications == null) return;
        
        if (notifications == null) 
            notifications = new List<StateNotification>();
    	
        // Write Page Data of last request from server
        this.total_pages   = newList.total_pages;
        this.total_entries = newList.total_entries;
        this.page_size     = newList.page_size;
        this.page_number   = newList.page_number;

        if (reinitialize)
        {
            this.notifications.Clear();
        }
    	
        // Fill Notifications with new Page from Server
        foreach (StateNotification newNotif in newList.notifications)
        {
            if (this.notifications.Any(x => x.id == newNotif.id)) continue;
    		
            this.notifications.Add(newNotif);
        }
    	
        if (reinitialize)
        {
            SendOnListReinitialized(this);
        }
        else
        {
            SendOnListUpdated(this);
        }
	
    }
    
    /// <summary>
    /// Only the filtered list counts, so hidden daily challenge notifications or extra daily reward
    /// notifications never make this true.
    /// </summary>
    public bool AreThereUnreadMessages()
    {
        if (notifications == null) return false;

        List<StateNotification> checkList = GetFilteredList();
        foreach (var notif in checkList)
        {
            if (!notif.read) return true;
        }
        return false;
    }

    public bool debugShowEmptyList = false;
    
    // get the list of notifications we actually want to see in the game
    public List<StateNotification> GetFilteredList()
    {           
        List<StateNotification> filteredNotifications = new List<StateNotification>();
    	
        bool rewardFound = false;
        // Takes effect only when GlobalSettings.isDebug is also set, and then the filtered list is
        // empty.
        if (debugShowEmptyList && GlobalSettings.isDebug)
        {
            return filteredNotifications;
        }
        
        // Daily challenge notifications are never shown. At most one daily reward is shown, and
        // only while the inventory reports a daily reward available.
        foreach (var notif in notifications)
        {
            if (notif.type == StateNotificationType.DailyChallenge)
            {
                continue;
            }
            //show Daily Reward -> only if Reward is available and prev one not show
            if (notif.type == StateNotificationType.DailyReward)
            {
                if (rewardFound || !SingletonBase<AppStateManager>.Instance.GetInventory().IsDailyRewardAvailable()) continue;
                rewardFound = true;
            }
            
            filteredNotifications.Add(notif);
        }
        
        return filteredNotifications;
    }
    
    public StateNotification GetNotificationById(int id)
    {
        return notifications.FirstOrDefault(n => n.id== id);
    }

    // marks the messages as read locally as well as sets this state in the backend
    public void MarkAllAsRead()
    {
        if (notifications == null) return;

        foreach (StateNotification notification in notifications)
        {
            if (!notification.read)
                notification.MarkAsRead(null, true);
        }
    }
    
    public bool GotAllNotificationsFromServer() {
        if (notifications == null) return false;
        
        // Exact comparison: true only when the loaded count equals the server's total_entries.
        if (notifications.Count == total_entries) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Derives the page reached from the entry count. Example: with page_size 20, 45 entries give
    /// 45 / 20 = 2 by integer division, 1 to 20 entries give 1, and no entries give 0.
    /// </summary>
    public int CurrentPage() {
        if (notifications==null || notifications.Count == 0) return 0;
        if (notifications.Count <= page_size) return 1;
        
        
        int result = notifications.Count / page_size;
        return result;
    }

    public void GetNextPage(Action complete)
    {
        // catchall check we dont request the next page
        // gotall, or already reached last page
        if (GotAllNotificationsFromServer())
        {
            if (complete != null)
                complete();
            return;
        }
        // When nothing is left, complete is called right away. Otherwise complete is handed to the
        // request, which asks for defPageSize entries of page nextPage.
        int nextPage = CurrentPage() + 1;
        if (nextPage > total_pages)
        {
            if (complete != null)
                complete();
            return;
        }
        SingletonBase<ZenririoNetworkManager>.Instance.GetUserNotifications(complete, defPageSize, nextPage, false);
    }
    
    /// <summary>
    /// Page size sent with each follow-up page request.
    /// </summary>
    public static int defPageSize = 20;

	public void DebugDumpListToConsole()
	{
		foreach (var notif in notifications)
		{
			// Logs one error-level line per notification, with any arena, user or level metadata
			// that is present appended.
			string line = "TITLE:" + notif.title + " MESSAGE:" + notif.message + " TYPE:" + notif.type;
			if (notif.metadata.arena != null) line += " ARENA:" + notif.metadata.arena;
			if (notif.metadata.user != null) line += " USER:" + notif.metadata.user;
			if (notif.metadata.level != null) line += " LEVEL:" + notif.metadata.level;
			Debug.LogError(line);
		}
	}
}
