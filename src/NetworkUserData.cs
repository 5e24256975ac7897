using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class NetworkUserData
{
    public string firstName;
    public string lastName;
    public string email;
    public bool isIos;
    public bool isAndroid;

    public NetworkUserData()
    {
    }

    public void FillData()
    {
        isIos = false;
        isAndroid = false;

#if UNITY_ANDROID && !UNITY_EDITOR
        isAndroid = true;
#endif
        if (SingletonBase<RabbitNetworkManager>.Instance.facebookLoggedIn)
        {
            firstName = SPFacebook.Instance.userInfo.FirstName;
            lastName = SPFacebook.Instance.userInfo.LastName;
            email = SPFacebook.Instance.userInfo.Email;
        }
        else
        {
            firstName = string.Empty;
            lastName = string.Empty;
            email = string.Empty;
        }
    }
}
