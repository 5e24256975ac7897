using DG.Tweening;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConnectFacebookPanel : UIPanelBase
{
    public GameObject facebookButton;
    
    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);
        UITransitionCanvas.WaitForFadeInAutonomous(() => { UITransitionCanvas.panicButtonEnabled = false; }, -1, UITransitionCanvas.FadeType.FadeOut);
    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        MainPanel.HidePreloadStuff(null);

        yield break;
    }

    public void BackPressed()
    {
        SingletonBase<Router>.Instance.StartRoute("MAIN_MENU");
    }

    void UpdateFacebookState()
    {
        if (Data.GetFacebookState())
        {
            if (facebookButton != null)
            {
                facebookButton.SetActive(false);
            }

            BackPressed();
        }
        else
        {
            if (facebookButton != null)
            {
                facebookButton.SetActive(true);
            }
        }
    }

    public void FacebookPressed()
    {
        try
        {
            SingletonBase<FacebookManager>.Instance.LoginFacebook((success) =>
            {
                Debug.Log(success);
                UpdateFacebookState();
            });
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
#if UNITY_ANDROID && !UNITY_EDITOR
            && CanProcessEscape()
#endif
            )
        {
            BackPressed();
        }
    }
}
