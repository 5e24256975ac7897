/*
 * Builds a GET request for the test endpoint through RabbitNetwork.GenerateURL and judges the
 * reply as success or failure.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TestApiRoute
{
    public string GetUrl()
    {
        return "/api/test";
    }

    public UnityWebRequest GetRequestObject()
    {
        UnityWebRequest uwr = UnityWebRequest.Get(RabbitNetwork.GenerateURL(GetUrl()));
        return uwr;
    }

    public bool HandleRequestResponse(UnityWebRequest uwr)
    {
        // Network errors, negative codes, 404 and 500 fail at once. Other codes, such as 503,
        // still go on to JSON parsing.
        if (uwr.isNetworkError || uwr.responseCode < 0 || uwr.responseCode == 404 || uwr.responseCode == 500)
        {
            return false;
        }
        else
        {
            NetworkStatus net = new NetworkStatus();
            try
            {
                // Unparsable JSON, a null result or a false success field all give false.
                net = JsonUtility.FromJson<NetworkStatus>(uwr.downloadHandler.text);
            }
            catch (System.Exception)
            {
                return false;
            }

            if (net == null || !net.success)
            {
                return false;
            }

            return true;
        }
    }
}
