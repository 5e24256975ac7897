/*
 * Notification widget: an indicator object it can show or hide, and a click handler that forwards
 * an action to its instantiator.
 */
using UnityEngine;

public class NotificationsInstantiable : InstantiableUIWidget
{
    [SerializeField]
    public GameObject notification;

    public void ShowNotification()
    {
        // Only the indicator object is toggled; the widget itself stays active.
        notification.SetActive(true);
    }

    public void HideNotification()
    {
        notification.SetActive(false);
    }

    public void OnClick()
    {
        // Sends "clicked", the action NotificationsInstantiator reacts to.
        instantiator.OnAction("clicked");
    }
}
