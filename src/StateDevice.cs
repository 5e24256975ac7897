/*
 * Holds the client's copy of the registered device. Fill copies a server Device record into it
 * field by field, and GetApiDevice builds a new server record from it with the same values, so a
 * filled device round-trips unchanged.
 */
using System;

/// <summary>
/// The device registered for the user. Its api token identifies the player on every request.
/// </summary>
[Serializable]
public class StateDevice
{
    public int id;
    public int userId;
    public string name;
    public string deviceType;
    public string uniqueIdentifier;
    public string osVersion;
    public bool notificationsEnabled;
    public string pushToken;
    public string apiToken;

    public StateDevice()
    {
    }

    /// <summary>
    /// Overwrites every field, apiToken included, so an older token is replaced by the server's.
    /// </summary>
    public void Fill(ApiStructures.Device d)
    {
        id = d.id;
        userId = d.user_id;
        name = d.name;
        deviceType = d.device_type;
        uniqueIdentifier = d.unique_identifier;
        osVersion = d.os_version;
        notificationsEnabled = d.notifications_enabled;
        pushToken = d.push_token;
        apiToken = d.api_token;
    }

    /// <summary>
    /// Returns a new record on each call, and changing it leaves this object's fields as they are.
    /// </summary>
    public ApiStructures.Device GetApiDevice()
    {
        ApiStructures.Device d = new ApiStructures.Device();
        d.id = id;
        d.user_id = userId;
        d.name = name;
        d.device_type = deviceType;
        d.unique_identifier = uniqueIdentifier;
        d.os_version = osVersion;
        d.notifications_enabled = notificationsEnabled;
        d.push_token = pushToken;
        d.api_token = apiToken;
        return d;
    }
}
