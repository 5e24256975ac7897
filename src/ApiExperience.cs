/*
 * Reads the experience catalogue and reports experiences the user has earned, updating the user's
 * XP afterwards. GetExperience issues a GET and converts each returned experience to local state.
 * PutExperience issues a PUT naming experience ids and, unless noShow is set, compares XP before
 * and after the update to raise a UI event showing the gain. Both go through GetRequestObject,
 * which chooses the request by call type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class ApiExperience : ApiBase
{
    string urlExperiencePut = "users/{0}/experience?{1}";

    /// <summary>
    /// Percent-encoded "experience_ids[]=" prefix, repeated once per id so the query carries an
    /// array.
    /// </summary>
    string experienceValue = "experience_ids%5B%5D=";

    public ApiExperience() : base()
    {
        this.urlSuffix = "experiences";
    }

    UnityWebRequest GetRequestObject(ApiCallType callType, List<StateExperience> experience = null)
    {
        UnityWebRequest uwr;
        switch (callType)
        {
            case ApiCallType.PUT:
                {
                    // Ids are joined with "&" and nothing precedes the first. Example: ids 3 and 7
                    // give "experience_ids%5B%5D=3&experience_ids%5B%5D=7", placed after
                    // "users/<userId>/experience?"; an empty list leaves nothing after the "?".
                    StringBuilder finalParametersList = new StringBuilder();

                    bool firstFlag = true;
                    foreach (StateExperience exp in experience)
                    {
                        if (firstFlag)
                        {
                            finalParametersList.Append(experienceValue);
                            finalParametersList.Append(exp.id);
                            firstFlag = false;
                        }
                        else
                        {
                            finalParametersList.Append("&");
                            finalParametersList.Append(experienceValue);
                            finalParametersList.Append(exp.id);
                        }
                    }

                    // The ids travel in the query, so the body is just an empty JSON object.
                    uwr = UnityWebRequest.Put(ZenririoNetwork.GenerateApiUrl(string.Format(urlExperiencePut, SingletonBase<AppStateManager>.Instance.GetUser().id, finalParametersList.ToString()), versioned), "{}");
                    uwr.SetRequestHeader("Content-Type", "application/json");

                    break;
                }

            default:
                {
                    // Any call type other than PUT fetches the whole list from "experiences".
                    uwr = UnityWebRequest.Get(ZenririoNetwork.GenerateApiUrl(urlSuffix, versioned));

                    break;
                }
        }

        AddApiTokenHeader(uwr);

        return uwr;
    }

    List<StateExperience> HandleRequestResponseAll(UnityWebRequest uwr)
    {
        List<StateExperience> experienceStates = new List<StateExperience>();

        var response = JsonUtility.FromJson<ApiStructures.ExperienceResponse>(uwr.downloadHandler.text);

        experienceStates = response.experiences.Select(e => StateExperience.CreateFromExperience(e)).ToList();

        return experienceStates;
    }

    void HandleRequestResponse(UnityWebRequest uwr, bool noShow)
    {
        var response = JsonUtility.FromJson<ApiStructures.UserExperience>(uwr.downloadHandler.text);
        XPParams xpParams = new XPParams();
        StateUser user = SingletonBase<AppStateManager>.Instance.GetUser();

        // With noShow the XP is updated silently and no UI event is sent.
        if (noShow)
        {
            user.UpdateXP(response);
        }
        else
        {
            // The snapshot must be taken before UpdateXP: the range comes from the current tier
            // (low to high + 1), or 0 to 1000 when the user has no tier.
            var tierInfo = user.GetTierInfo();
            if (tierInfo != null)
            {
                xpParams.currentLevelLimit = tierInfo.low;
                xpParams.nextLevelLimit = tierInfo.high + 1;
            }
            else
            {
                xpParams.currentLevelLimit = 0;
                xpParams.nextLevelLimit = 1000;
            }

            xpParams.xpCurrent = user.xpPoints;
            xpParams.nextLevelNumber = user.xpLevel + 1;

            user.UpdateXP(response);

            tierInfo = user.GetTierInfo();
            // The tier is read again after the update. With no tier, the same fallback as above is
            // used.
            xpParams.nextNextLevelLimit = tierInfo != null ? tierInfo.high + 1 : 1000;
            // Example: 950 XP before and 1030 after gives 80 gained; a zero gain sends no event.
            xpParams.xpGained = user.xpPoints - xpParams.xpCurrent;

            if (xpParams.xpGained != 0)
            {
                SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowXp, xpParams));
            }
        }
    }

    public void PutExperience(System.Action<bool> response, List<StateExperience> experience, bool noShow = false)
    {
        // noShow defaults to false, so callers get the XP display unless they opt out.
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequest(ApiCallType.PUT, response, experience, noShow), delegate
        {
            response(false);
        }));
    }

    public void GetExperience(System.Action<List<StateExperience>, bool> response)
    {
        SingletonBase<ZenririoNetworkManager>.Instance.SC(HandleServerStatus(CSendRequestAll(ApiCallType.GET, response), delegate
        {
            response(null, false);
        }));
    }

    IEnumerator CSendRequestAll(ApiCallType callType, System.Action<List<StateExperience>, bool> response)
    {
        var uwr = GetRequestObject(callType);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            response(HandleRequestResponseAll(uwr), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }

    IEnumerator CSendRequest(ApiCallType callType, System.Action<bool> response, List<StateExperience> experience, bool noShow)
    {
        var uwr = GetRequestObject(callType, experience);

        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            HandleRequestResponse(uwr, noShow);

            response(true);
        }
        else
        {
            HandleFail();
            response(false);
        }
    }
}
