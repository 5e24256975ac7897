/*
 * Implements the notification listener callback only by logging an error.
 */
using UnityEngine;

public class PlayerInfoWidget : MonoBehaviour, INotificationWidgetListener
{
    public void NotificationClicked()
    {
        Debug.LogError("PlayerInfo notification clicked, but not implented");
    }
}
