/*
 * Asks the player for a username, then either creates a guest user or, when PreShow gets a
 * non-string param, renames the current player. SetUsername ignores calls made too soon after the
 * previous one, checks the name's length and characters, calls the network manager and waits.
 * Success, or a "Game offline" error, sets passedSignIn and closes the dialog; any other error
 * shows a message. Until passedSignIn is set, PreHide interrupts every route change and stores the
 * route requested, then replays it once sign-in passes. A string param is shown as an error
 * message.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UsernameDialog : UIPanelBase
{
    public Text errorText;
    public Color errorColor;
    public Text upperText;

    /// <summary>
    /// True when PreShow received a non-string param; it switches to rename mode and allows closing
    /// from the background.
    /// </summary>
    bool changingName = false;

    StopWatch lastSetCalled;
    /// <summary>
    /// Set when a request starts and cleared only on a non-offline error, so after success it stays
    /// true for the rest of this showing.
    /// </summary>
    bool waitingForNetwork = false;
    bool passedSignIn = false;
    /// <summary>
    /// Route stored by PreHide while sign-in is pending, replayed once sign-in passes.
    /// </summary>
    RouteCall routeCall;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        // All state is reset on every showing, so a dialog reopened after success blocks routing
        // again.
        passedSignIn = false;
        waitingForNetwork = false;
        changingName = false;
        upperText.text = "Your name?";

        if (param != null)
        {

            // A string param carries an error message, for example one from an earlier attempt.
            if (param is string)
            {
                SetErrorText((string) param);
            }
            else
            {
                changingName = true;
                upperText.text = "Enter new nick:";
            }

        }

        yield break;
    }

    public void SetUsername()
    {
        SetUsername(GetComponentInChildren<InputField>().text);
    }

    public void SetUsername(string inUsername)
    {
        if (waitingForNetwork)
            return;

        // lastSetCalled is replaced before validation, so even a rejected name starts a new
        // StopWatch(0.5f), and further calls stop here until its Passed() is true.
        if (lastSetCalled != null && !lastSetCalled.Passed())
            return;

        lastSetCalled = new StopWatch(0.5f);

        print("Input username:" + inUsername);

        errorText.gameObject.SetActive(false);

        // Bounds are inclusive: 3 and 12 characters pass, while 2 and 13 are rejected.
        if (inUsername.Length < 3)
        {
            SetErrorText("Username must be at least 3 characters long");
            return;
        }

        if (inUsername.Length > 12)
        {
            SetErrorText("Username cannot be longer than 12 characters");
            return;
        }

        // char.IsLetterOrDigit accepts Unicode letters and digits, so spaces, underscores and
        // punctuation are rejected but accented letters pass.
        if (!inUsername.All(char.IsLetterOrDigit))
        {
            SetErrorText("Username may contain only numbers and digits");
            return;
        }

        // The comparison is exact and case-sensitive, so a change of letter case alone counts as a
        // new name.
        if (changingName && inUsername == RabbitNetworkManager.Instance.player.name)
        {
            SetErrorText("You must change your name");
            return;
        }

        // Blocks further SetUsername calls and closing from the background until the request
        // fails.
        waitingForNetwork = true;

        if (changingName)
        {
            RabbitNetworkManager.Instance.ChangeName(inUsername, (string err, object result) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    // Offline is handled like success: the dialog closes and sign-in counts as
                    // passed.
                    if (err == "Game offline")
                    {
                        Debug.Log("Created but not logged in with user:" + inUsername);
                        InputManager.uiInputDisabled = false;
                        passedSignIn = true;
                        GoBackOneRoute();
                    }
                    else
                    {
                        Debug.Log(err);
                        waitingForNetwork = false;
                        // The server error is shown only when result is a non-empty string;
                        // otherwise a generic message appears.
                        if (!string.IsNullOrEmpty(result as string))
                        {
                            SetErrorText(err);
                        }
                        else
                        {
                            SetErrorText("An error occured, please try again.");
                        }
                    }
                }
                else
                {
                    Debug.Log("Renamed user to:" + inUsername);
                    InputManager.uiInputDisabled = false;
                    passedSignIn = true;
                    GoBackOneRoute();
                }
            });
        }
        else
        {
            RabbitNetworkManager.Instance.CreateGuestUser(inUsername, (string err, object result) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    if (err == "Game offline")
                    {
                        Debug.Log("Created but not logged in with user:" + inUsername);
                        InputManager.uiInputDisabled = false;
                        passedSignIn = true;
                        GoBackOneRoute();
                    }
                    else
                    {
                        Debug.Log(err);
                        waitingForNetwork = false;
                        if (!string.IsNullOrEmpty(result as string))
                        {
                            SetErrorText(err);
                        }
                        else
                        {
                            SetErrorText("An error occured, please try again.");
                        }
                    }
                }
                else
                {
                    Debug.Log("Created and logged in with user:" + inUsername);
                    InputManager.uiInputDisabled = false;
                    passedSignIn = true;
                    // The user data is refreshed after creation; its callback is empty and true is
                    // passed unchanged.
                    RabbitNetworkManager.Instance.GetUserData((e, r) => {}, true);
                    GoBackOneRoute();
                }
            });
        }
    }

    public override IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        PreHideStaticStuff();

        // Without sign-in, any route change is stopped and remembered; for example, a request for
        // the main menu is held until a name succeeds.
        if (passedSignIn == false)
        {
            returnValue.interrupt = true;
            routeCall = returnValue.newRoute;
        }
        else
        {
            returnValue.interrupt = false;
            // routeCall is cleared before StartRoute, so this route's own PreHide pass cannot
            // replay the same call a second time.
            if (routeCall != null)
            {
                RouteCall call = routeCall;
                routeCall = null;
                Router.Instance.StartRoute(call.routeData.route.id, call.param);
            }
        }
        yield break;
    }

    void SetErrorText(string inErr)
    {
        errorText.text = inErr;
        errorText.color = errorColor;
        errorText.gameObject.SetActive(true);
        // Every error path re-enables UI input here, so the player can correct the name.
        InputManager.uiInputDisabled = false;
    }

    public void OnBackgroundClick()
    {
        // Only renaming can be dismissed, and only while no request is pending; setting
        // passedSignIn lets PreHide allow the route back.
        if (changingName && !waitingForNetwork)
        {
            InputManager.uiInputDisabled = false;
            passedSignIn = true;
            GoBackOneRoute();
        }
        
    }
}
