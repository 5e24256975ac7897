/*
 * Holds the server choice and shared network state, builds API URLs and decides whether a finished
 * UnityWebRequest failed. The static constructor can switch to a debug server from an environment
 * setting before any URL is built. IsFailedRequest and IsFailedRequestUser apply the same checks
 * in the same order: transport error, then status code, then the error list in a JSON body. Both
 * record the reason in lastErrorMessage and clear isOnline only when the server could not be
 * reached.
 */
using UnityEngine.Networking;

public static class ZenririoNetwork
{
    #region Properties

    public static bool PRODUCTION_SERVER = true;
    /// <summary>
    /// Cleared by the failure checks when a request gets no response; nothing here sets it back to
    /// true.
    /// </summary>
    static bool _isOnline;
    private static bool DEBUG_SERVER;
    public static bool EDGE_SERVER;
    static string _apiUrl = "https://game-staging.example/api";
    static string _productionApiUrl = "https://game-production.example/api";
    static string _edgeApiUrl = "https://game-edge.example/api";
    static string _debugApiUrl = "http://localhost:4000/api";


    public static string apiVersion = "v1";

    public static bool networkInitialized = true;
    /// <summary>
    /// Reason for the most recent failure; it is overwritten on each failure and never cleared
    /// here.
    /// </summary>
    public static string lastErrorMessage;

    /// <summary>
    /// The setting GAME_SERVER_URL (e.g. http://127.0.0.1:4000) points the game at that server as the debug server.
    /// </summary>
    static ZenririoNetwork()
    {
        string url = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (!string.IsNullOrEmpty(url))
        {
            // PRODUCTION_SERVER is cleared so the debug URL can win, since apiUrl tests production
            // first.
            PRODUCTION_SERVER = false;
            DEBUG_SERVER = true;
            // A trailing slash is trimmed before "/api" is appended, so the path never has a
            // double slash.
            _debugApiUrl = url.TrimEnd('/') + "/api";
        }
    }

    public static bool isOnline
    {
        get { return ZenririoNetwork._isOnline; }
        set { ZenririoNetwork._isOnline = value; }
    }

    public static string apiUrl
    {
        get
        {
            // Precedence is production, then debug, then edge, then the default _apiUrl; the empty
            // setter discards any value assigned.
            return PRODUCTION_SERVER ? _productionApiUrl : DEBUG_SERVER ? _debugApiUrl : EDGE_SERVER ? _edgeApiUrl : _apiUrl;
        }
        private set { }
    }
    
    #endregion

    public static string GenerateApiUrl(string suffix, bool versioned = true)
    {
        // A versioned suffix "user-skins" gives apiUrl + "/v1/user-skins"; an unversioned one
        // gives apiUrl + "/user-skins".
        return versioned ? string.Format("{0}/{1}/{2}", apiUrl, apiVersion, suffix) : string.Format("{0}/{1}", apiUrl, suffix);
    }

    /// <summary>
    /// Same checks as IsFailedRequest, except that a 400 reply with errors also fills user from the
    /// error's meta.user before the message is chosen.
    /// </summary>
    public static bool IsFailedRequestUser(UnityWebRequest uwr, StateUser user)
    {
        //Server is unreachable
        if (uwr.isNetworkError || uwr.responseCode < 0)
        {
            // A transport error, or a negative response code, means the server was not reached, so
            // only these cases mark the app offline.
            if (uwr.isNetworkError)
            {
                lastErrorMessage = uwr.error;
            }
            else
            {
                lastErrorMessage = uwr.responseCode + " response.";
            }

            isOnline = false;
            return true;
        }
        else if (uwr.responseCode == 404 || uwr.responseCode == 500)
        {
            // A 404 or 500 fails regardless of the body and leaves isOnline unchanged.
            lastErrorMessage = uwr.responseCode + " response.";
            return true;
        }

        //Check Error Code
        if (uwr.downloadHandler != null && uwr.downloadHandler.text != null && !string.IsNullOrEmpty(uwr.downloadHandler.text) && uwr.downloadHandler.text[0] == '{')
        {
            //Prevent JSON serializer error
            ApiStructures.UserErrorHandler eh = UnityEngine.JsonUtility.FromJson<ApiStructures.UserErrorHandler>(uwr.downloadHandler.text);
            if (eh.errors != null && eh.errors.Length > 0)
            {
                if(uwr.responseCode == 400)
                {
                    // user must be non-null whenever a 400 reply carries errors.
                    user.Fill(eh.meta.user);
                }

                // A non-empty message is preferred; otherwise a non-empty detail is used.
                if (!string.IsNullOrEmpty(eh.errors[0].message))
                {
                    lastErrorMessage = eh.errors[0].message;

                    return true;
                }
                else if (!string.IsNullOrEmpty(eh.errors[0].detail))
                {
                    lastErrorMessage = eh.errors[0].detail;

                    return true;
                }
            }
        }
        else
        {
            // A body that is not JSON, including an empty one, counts as failure; the body text
            // becomes the message when there is one.
            if (uwr.downloadHandler != null && uwr.downloadHandler.text != null && !string.IsNullOrEmpty(uwr.downloadHandler.text))
            {
                lastErrorMessage = uwr.downloadHandler.text;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false only for a reachable reply with a status other than 404 or 500 whose body
    /// starts with '{' and has no error entry carrying a message or detail. Any other status,
    /// including 400, passes unless the body says otherwise.
    /// </summary>
    public static bool IsFailedRequest(UnityWebRequest uwr)
    {
        //Server is unreachable
        if (uwr.isNetworkError || uwr.responseCode < 0)
        {
            // Uses the transport error text when there is one; otherwise it uses the response
            // code.
            if(uwr.isNetworkError)
            {
                lastErrorMessage = uwr.error;
            }
            else
            {
                lastErrorMessage = uwr.responseCode + " response.";
            }

            isOnline = false;
            return true;
        }
        else if(uwr.responseCode == 404 || uwr.responseCode == 500)
        {
            lastErrorMessage = uwr.responseCode + " response.";
            return true;
        }

        //Check Error Code
        if (uwr.downloadHandler != null && uwr.downloadHandler.text != null && !string.IsNullOrEmpty(uwr.downloadHandler.text) && uwr.downloadHandler.text[0] == '{')
        {
            //Prevent JSON serializer error
            ApiStructures.ErrorHandler eh = UnityEngine.JsonUtility.FromJson<ApiStructures.ErrorHandler>(uwr.downloadHandler.text);
            // JSON with an empty or missing errors array counts as success.
            if (eh.errors != null && eh.errors.Length > 0)
            {
                // Only the first error is read, and a message is preferred over a detail.
                if (!string.IsNullOrEmpty(eh.errors[0].message))
                {
                    lastErrorMessage = eh.errors[0].message;

                    return true;
                }
                else if (!string.IsNullOrEmpty(eh.errors[0].detail))
                {
                    lastErrorMessage = eh.errors[0].detail;

                    return true;
                }
            }
        }
        else
        {
            // Any body that does not start with '{' fails, and an empty body fails without setting
            // a message.
            if(uwr.downloadHandler != null && uwr.downloadHandler.text != null && !string.IsNullOrEmpty(uwr.downloadHandler.text) )
            {
                lastErrorMessage = uwr.downloadHandler.text;
            }
            
            return true;
        }

        return false;
    }
}
