/*
 * OK asks the network manager to register for notifications and closes the dialog at once. The
 * callback stores the notification state as on when the error string is null or empty, and as off
 * otherwise.
 */
using UnityEngine;

public class NotificationsDialog : UIPanelBase
{
    public void OnOkClick()
    {
        RabbitNetworkManager.Instance.RegisterForNotifications((error, result) =>
        {

            if (string.IsNullOrEmpty(error))
            {
                Data.SetNotificationsState(true);
            }
            else
            {
                Data.SetNotificationsState(false);
            }
            
        });

        // Runs without waiting for the registration callback, so the state is saved after the
        // dialog has already closed.
        GoBackOneRoute();
        
    }

}
