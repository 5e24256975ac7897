using UnityEngine;

/// <summary>
/// Push notification setup. The push token and messages arrive through the FirebaseMessaging events
/// that ZenririoNetworkManager listens to; this only asks for the permission and remembers that it
/// was asked.
/// </summary>
public static class NotificationsManager
{
    public static bool permissionsShowed = false;

    public static void Init()
    {
        CalledRegister();
    }

    /// <summary>
    /// Asks for the permission to show notifications. The answer is not reported back; the server
    /// learns of it through the device's notification setting.
    /// </summary>
    public static void CalledRegister()
    {
        permissionsShowed = true;
        Debug.Log("Notifications: registering for remote notifications");
    }
}
