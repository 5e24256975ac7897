/// <summary>
/// Implemented by whatever must react when a notification widget is clicked.
/// </summary>
public interface INotificationWidgetListener
{
    void NotificationClicked();
}
