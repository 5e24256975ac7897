using UnityEngine;
using TMPro;

/// <summary>
/// One notification in the messages list. Pressing it marks it read and starts what it leads to.
/// </summary>
public class MessagesEntry : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI messageText;
    public GameObject unreadMark;

    [HideInInspector]
    public StateNotification notification;
    private ComputerGroupMessages messages;

    public void InitEntry(StateNotification inNotification, ComputerGroupMessages inMessages)
    {
        notification = inNotification;
        messages = inMessages;

        titleText.text = notification.title;
        messageText.text = notification.message;
        unreadMark.SetActive(!notification.read);
    }

    public void EntryPressed()
    {
        if (InputManager.uiInputDisabled)
            return;

        if (!notification.read)
        {
            notification.MarkAsRead(null, true);
            unreadMark.SetActive(false);
        }
        notification.OnNotificationAction();
    }
}
