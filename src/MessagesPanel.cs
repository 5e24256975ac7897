/*
 * Shows the user's notifications, scaling the panel in on show and out on hide. PreShow requests
 * notifications from the network when none are loaded, otherwise handles them at once; either way
 * HandleLists initialises the computer group and marks every notification as read.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MessagesPanel : UIPanelBase {
    public ComputerGroupMessages computerGroup;
    public ScalerWidget scalerWidget;

    [Space]
    public TweenParametersVector3 showScalerParams;
    public TweenParametersVector3 hideScalerParams;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null){
        PreShowStaticStuff();

        scalerWidget.SetScale(showScalerParams);

        // The show coroutine ends at once here; HandleLists runs later as the network callback.
        if(SingletonBase<AppStateManager>.Instance.GetNotificationList() == null ||
           SingletonBase<AppStateManager>.Instance.GetNotificationList()
           .notifications == null){
            SingletonBase<ZenririoNetworkManager>.Instance
                .GetUserNotifications(HandleLists, false);
            yield break;
        }

        HandleLists();

        yield break;
    }

    public void GoBack(){
        GoBackOneRoute();
    }

    /// <summary>
    /// Called directly from PreShow or as the network callback once notifications exist.
    /// </summary>
    void HandleLists(){
        computerGroup.Init();

        SingletonBase<AppStateManager>.Instance.GetNotificationList()
            .MarkAllAsRead();
    }

    void Update(){
        if(Input.GetKeyDown(KeyCode.Escape)){
            if(CanProcessEscape()){
                GoBack();
            }
        }
    }

    public override IEnumerator PreHide(RouteParams returnValue, object param = null)
    {
        PreHideStaticStuff();

        scalerWidget.SetScale(hideScalerParams);

        yield break;
    }
}
