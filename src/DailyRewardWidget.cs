/*
 * Shows either a claimable daily reward group or an unavailable group with a countdown to the next
 * reward. While enabled it reruns Init on each AppStateManager daily notification. Its StartRoute
 * and GotoProfile methods pass navigation to the Router, including an overload that opens the
 * profile panel on a given arena tab.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class DailyRewardWidget : MonoBehaviour
{
    public GameObject availableGroup;
    [Space]
    public GameObject unavailableGroup;
    public TimeText updateIn;
    public TextMeshProUGUI arenaPoints;
    public TextMeshProUGUI arenaPosition;
    public TextMeshProUGUI operaPoints;
    public TextMeshProUGUI operaPosition;
    public TextMeshProUGUI AllPoints;
    public TextMeshProUGUI AllPosition;

    private void OnEnable()
    {
        // Registers before the first Init, so later daily notifications refresh the same groups.
        SingletonBase<AppStateManager>.Instance.AddDailyListener(Init);
        Init();
    }

    void Init()
    {
        if (SingletonBase<AppStateManager>.Instance.GetInventory().IsDailyRewardAvailable())
        {
            availableGroup.SetActive(true);
            unavailableGroup.SetActive(false);
        }
        else
        {
            availableGroup.SetActive(false);
            unavailableGroup.SetActive(true);
            // The timer gets the time left until the UTC reward hour from the settings list, plus
            // one.
            updateIn.SetTime(RabbitUtils.TimeTillNextUTCHour(SingletonBase<AppStateManager>.Instance.GetSettingsList().GetDailyRewardHours()) + 1);
        }
    }

    private void OnDisable()
    {
        SingletonBase<AppStateManager>.Instance.RemoveDailyListener(Init);
    }

    public void StartRoute(MonoBehaviour idWithParameters)
    {
        // Uses the same precedence as the other widgets: animation parameters first, then an
        // animation direction, then a plain route. Arguments that do not implement IUIParameter
        // are ignored.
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

    [EnumAction(typeof(ProfilePanelTabType))]
    public void GotoProfileTab(int argument)
    {
        // The int comes from a UnityEvent and is cast to the enum.
        ProfilePanelTabType tab = (ProfilePanelTabType)argument;
        GotoProfileTab(tab);
    }

    public void GotoProfileTab(ProfilePanelTabType tab)
    {
        SingletonBase<Router>.Instance.StartRouteSync("PROFILE_PANEL", PanelAnimationDirection.SlideUp, new ProfilePanelParams() { tab = tab });
    }

    [EnumAction(typeof(ProfilePanelArenaTabType))]
    public void GotoProfileArenaTab(int argument)
    {
        ProfilePanelArenaTabType tab = (ProfilePanelArenaTabType)argument;
        GotoProfileArenaTab(tab);
    }

    public void GotoProfileArenaTab(ProfilePanelArenaTabType tab)
    {
        // Selects the profile panel's Arena tab and, inside it, the requested arena tab.
        SingletonBase<Router>.Instance.StartRouteSync("PROFILE_PANEL", PanelAnimationDirection.SlideUp, new ProfilePanelParams() { tab = ProfilePanelTabType.Arena, arenaTab = tab });
    }

}
