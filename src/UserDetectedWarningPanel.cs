/*
 * Stores the UserDetectedPanelParams passed to PreShow, or null for any other param, and returns
 * to the previous route on cancel.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class UserDetectedWarningPanel : UIPanelBase
{
    public TextMeshProUGUI warningText;

    public UserDetectedPanelParams myParams;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        if (param is UserDetectedPanelParams)
        {
            myParams = (UserDetectedPanelParams)param;
        }
        else
        {
            myParams = null;
        }
        yield break;
    }

    public void ProceedPressed()
    {

    }
    public void CancelPressed()
    {
        GoBackOneRoute();
    }
}
