/*
 * Saves the selected skin to the network player once the panel has hidden, then logs either the
 * returned error or the player's skin id.
 */
using UnityEngine;
using Facebook.Unity;


public class SkinChangePanel : UIPanelBase
{
    public override void PostHide(RouteParams returnValue, object param = null)
    {
        int skinNumber = SingletonBase<GlobalSettings>.Instance.GetSelectedSkinListNumber();
        SingletonBase<RabbitNetworkManager>.Instance.SaveSkinID(skinNumber, CallbackResult);
    }
    
    private void CallbackResult(string err, object result)
    {
        if (!string.IsNullOrEmpty(err))
        {
            Debug.Log(err);
        }
        else
        {
            Debug.Log("Saved skin? :" + SingletonBase<RabbitNetworkManager>.Instance.player.skinId);
        }
    }
    void Update()
    {
        // Escape steps back one route, when CanProcessEscape allows it.
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            GoBackOneRoute();
        }
    }
}
