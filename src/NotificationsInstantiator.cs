/*
 * Connects the notification widget to a listener found on listenerObject. Start runs the base
 * setup and then fetches the INotificationWidgetListener component; OnAction forwards "clicked" to
 * that listener's NotificationClicked.
 */
using UnityEngine;

public class NotificationsInstantiator : InstantiableUIWidgetInstantiator
{

    [SerializeField]
    public GameObject listenerObject;
    private INotificationWidgetListener listener;

    protected override void Start()
    {
        base.Start();
        // GetComponent returns the first matching component, so only one listener is ever
        // notified.
        listener = listenerObject.GetComponent<INotificationWidgetListener>();

        if (listener == null)
        {
            Debug.LogError("Missing INotificationWidgetListener on object:" + listenerObject);
        }
    }

    public override void OnAction(string button)
    {
        switch (button)
        {
            // Any action other than "clicked" is ignored.
            case "clicked":
                listener.NotificationClicked();
                break;

        }
    }
}
