/*
 * Fills the inherited scroll content with one MessagesEntry per filtered notification from the
 * shared notification list, adding only ids not already shown, and asks for the next page when the
 * view is scrolled near the bottom. The list's reinitialize and update events, subscribed while
 * enabled, rebuild or extend the rows. A loading overlay fades in while a page is requested and
 * fades out after each update. The emptyList flag, set when the filtered list is empty, stops
 * updates and paging until Init clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class ComputerGroupMessages : ComputerGroup
{
    public GameObject notificationEntry;
    public GameObject notificationEntryEmpty;

    public MessagesPanel messagesPanel;

    [Space]
    public CanvasGroup louding;
    public TweenParameters loudingShow;
    public TweenParameters loudingHide;

    bool emptyList = false;

    List<MessagesEntry> messageEntryList = new List<MessagesEntry>();

    bool gettingMore = false;

    float minNormalizePosition = 0.05f;
    float scrollABit = 25f;

    bool loudingInAnimation = false;

    /// <summary>
    /// new hides ComputerGroup.OnEnable, so the base call is needed to keep the scroll-to-top
    /// reset.
    /// </summary>
    new void OnEnable()
    {
        base.OnEnable();

        SingletonBase<AppStateManager>.Instance.GetNotificationList().AddListReinitializedListener(ListReinitialized);
        SingletonBase<AppStateManager>.Instance.GetNotificationList().AddListUpdateListener(ListUpdated);
    }
    void OnDisable()
    {
        SingletonBase<AppStateManager>.Instance.GetNotificationList().RemoveListReinitializedListener(ListReinitialized);
        SingletonBase<AppStateManager>.Instance.GetNotificationList().RemoveListUpdatedListener(ListUpdated);
    }

    void ListReinitialized(StateNotificationList newList)
    {
        InitMessagesList();
    }

    void ListUpdated(StateNotificationList updatedList)
    {
        UpdateMessagesList();
    }

    public void Init()
    {
        HideLoudingImmediate();
        emptyList = false;
        InitMessagesList();
    }

    void InitMessagesList()
    {
        // Clearing both the child objects and messageEntryList keeps them in step, since
        // UpdateMessagesList decides what to add from messageEntryList alone.
        RabbitUtils.DeleteAllChildren(content);
        messageEntryList.Clear();
        UpdateMessagesList(false);
    }

    void UpdateMessagesList(bool scrollDownABit = true)
    {
        StateNotificationList list = SingletonBase<AppStateManager>.Instance.GetNotificationList();
        // The overlay is faded out even when nothing is rendered, so one shown by a page request
        // is still hidden.
        if (emptyList || list == null || list.notifications == null)
        {
            StartCoroutine(HideLouding());
            return;
        }
        if (list.GetFilteredList().Count == 0)
        {
            emptyList = true;
            RabbitUtils.DeleteAllChildren(content);
            messageEntryList.Clear();
            Instantiate(notificationEntryEmpty, content.transform);
            StartCoroutine(HideLouding());
            return;
        }

        // Order does matter
        for (int i = 0; i < list.GetFilteredList().Count; i++)
        {
            // Matching is by notification id, so an entry already present is skipped, and new ones
            // are added after the existing rows in filtered-list order.
            MessagesEntry entry = messageEntryList.Where(x => x.notification != null && x.notification.id == list.GetFilteredList()[i].id).FirstOrDefault();

            if (entry != null)
            {
                continue;
            }
            else
            {
                GameObject go = Instantiate(notificationEntry, content.transform);
                MessagesEntry messageEntry = go.GetComponent<MessagesEntry>();
                messageEntry.InitEntry(list.GetFilteredList()[i], this);

                messageEntryList.Add(messageEntry); // Add it in any way
            }
        }
        // Rebuilding the layout immediately gives the new rows their sizes before the content
        // position is shifted.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content.GetComponent<RectTransform>());
        if (scrollDownABit)
        {
            Vector2 v2 = content.GetComponent<RectTransform>().localPosition;
            v2.y += scrollABit;
            content.GetComponent<RectTransform>().localPosition = v2;
        }
        StartCoroutine(HideLouding());
    }

    void Update()
    {
        if (emptyList || messagesPanel == null || !messagesPanel.PanelShownAndReady())
        {
            return;
        }
        // 0 is the bottom of the scroll range, so a position of 0.03 is below the 0.05 threshold
        // and triggers a page request; Update keeps calling while the view stays there.
        if (scrollRect.verticalNormalizedPosition < minNormalizePosition)
        {
            GetMoreNotifications();
        }
    }

    void GetMoreNotifications()
    {
        // gettingMore blocks a second request until the GetNextPage callback clears it.
        if (gettingMore || SingletonBase<AppStateManager>.Instance.GetNotificationList().GotAllNotificationsFromServer())
        {
            return;
        }

        gettingMore = true;
        StartCoroutine(ShowLouding());
        SingletonBase<AppStateManager>.Instance.GetNotificationList().GetNextPage(() =>
        {
            gettingMore = false;
        });
    }

    IEnumerator HideLouding()
    {
        // Show and hide share loudingInAnimation, so each waits for the other's fade to finish
        // before it starts.
        while (loudingInAnimation)
        {
            yield return null;
        }
        loudingInAnimation = true;
        yield return louding.DOFade(loudingHide).WaitForCompletion();
        louding.gameObject.SetActive(false);
        loudingInAnimation = false;
    }

    IEnumerator ShowLouding()
    {
        while (loudingInAnimation)
        {
            yield return null;
        }
        loudingInAnimation = true;
        louding.gameObject.SetActive(true);
        yield return louding.DOFade(loudingShow).WaitForCompletion();
        loudingInAnimation = false;
    }
    void HideLoudingImmediate()
    {
        louding.gameObject.SetActive(false);
        louding.alpha = 0f;
        loudingInAnimation = false;
    }
}
