using System;

/// <summary>
/// Who the user is and where they came from, as sent in the "users" analytics event. The install
/// source fields (network, campaign, adgroup, creative) and idfa stay empty for organic installs.
/// </summary>
[Serializable]
public class AttrInfo
{
    public int userid;
    public string idfa;
    public string network;
    public string campaign;
    public string adgroup;
    public string creative;
    public string country;
    public string email;
    public string facebook_id;
    public string platform;
    public string os_version;
    public string app_version;
    public string ts_creation;
}
