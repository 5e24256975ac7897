/*
 * Drives a daily challenge card and routes its buttons. OnEnable uses the test flag to pick which
 * group to show: the available group with a translated key, color and reward text, or the
 * achievements group. The StartRoute and GotoProfileTab methods hand navigation to the Router
 * singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class DailyChallengeWidget : MonoBehaviour
{
    public TranslationText dailyChallengeText;
    public ColorSwitcher dailyChallengeColor;
    public TextMeshProUGUI rewardAmmount;

    [Space]
    public GameObject availableGroup;
    public string availableKey;
    public RabbitColors availableColor;

    [Space]
    public GameObject achievementsGroup;
    public TextMeshProUGUI totalTrophiesNumber;
    public TextMeshProUGUI totalTrophiesCollected;
    public TextMeshProUGUI epicTrophies;
    public TextMeshProUGUI rareTrophies;
    public TextMeshProUGUI commonTrophi;

    bool test =false;

    private void OnEnable()
    {
        if (test)
        {
            dailyChallengeText.SetTranslationKey(availableKey);
            dailyChallengeColor.SetColor(availableColor);
            rewardAmmount.text = "300";
            availableGroup.SetActive(true);
            achievementsGroup.SetActive(false);
        }
        else
        {
            availableGroup.SetActive(false);
            achievementsGroup.SetActive(true);
        }
    }


    public void StartRoute(MonoBehaviour idWithParameters)
    {
        // The argument must also implement IUIParameter, and anything else does nothing. Panel
        // animation settings take precedence over a plain direction, and without either the route
        // starts through StartRoute with false.
        IUIParameter t = idWithParameters as IUIParameter;
        if (t != null)
        {
            if (t.GetPanelAnimationParam() != null)
            {
                SingletonBase<Router>.Instance.StartRouteSync(t.GetId(), t.GetPanelAnimationParam(), t.GetParameter());
            }
            else
            {
                if (t.GetAnimationDirection() != null)
                {
                    SingletonBase<Router>.Instance.StartRouteSync(t.GetId(), t.GetAnimationDirection().Value, t.GetParameter());
                }
                else
                {
                    SingletonBase<Router>.Instance.StartRoute(t.GetId(), t.GetParameter(), false);
                }
            }
        }
    }

    public void StartRoute(string inId)
    {
        SingletonBase<Router>.Instance.StartRoute(inId);
    }

    /// <summary>
    /// The int overload lets a UnityEvent pass the tab as a number, which is cast straight to
    /// ProfilePanelTabType.
    /// </summary>
    [EnumAction(typeof(ProfilePanelTabType))]
    public void GotoProfileTab(int argument)
    {
        ProfilePanelTabType tab = (ProfilePanelTabType)argument;
        GotoProfileTab(tab);
    }

    public void GotoProfileTab(ProfilePanelTabType tab)
    {
        // Opens the profile panel sliding up, with the requested tab passed in ProfilePanelParams.
        SingletonBase<Router>.Instance.StartRouteSync("PROFILE_PANEL", PanelAnimationDirection.SlideUp, new ProfilePanelParams() { tab = tab });
    }
}
