/*
 * Classifies a finished UnityWebRequest as failed or not and keeps the reason in lastErrorMessage.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BaseNetworkCaller : MonoBehaviour {
    public string lastErrorMessage;

    bool CheckForFail(UnityWebRequest www) {
        // A network error or a negative code marks the game offline; a code of -1 without a
        // network error is stored as "-1 response.".
        if (www.isNetworkError || www.responseCode < 0) {
            if (www.isNetworkError) {
                lastErrorMessage = www.error;
            } else {
                lastErrorMessage = www.responseCode.ToString() + " response.";
            }
            RabbitNetwork.SetOnlineStatus(false);
            return true;
        } else if (www.responseCode == 404 || www.responseCode == 500) {
            lastErrorMessage = www.responseCode.ToString() + " response.";
            return true;
        } else {
            return false;
        }
    }

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
}
