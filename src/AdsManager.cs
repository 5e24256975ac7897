using System;
using Ads;

/// <summary>
/// Rewarded videos. Each ShowVideo reports one ad sales event for its placement (level_finish,
/// daily_reward, replay_unlock or arena_refund) and calls back with true only when the video was
/// watched to the end.
/// </summary>
public class AdsManager : SingletonBase<AdsManager>
{
    bool initialized;

    public void Init(bool consent)
    {
        RewardedVideo.Initialize(consent);
        initialized = true;
    }

    public bool IsVideoAvailable(string placement)
    {
        return initialized && RewardedVideo.IsReady(placement);
    }

    /// <summary>
    /// Without a video ready the callback gets false at once and the event reports no fill.
    /// </summary>
    public void ShowVideo(Action<bool> onDone, string placement)
    {
        if (!IsVideoAvailable(placement))
        {
            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddAdEvent(placement, offered: true, request: true, nofill: true);
            onDone(false);
            return;
        }

        RewardedVideo.Show(placement, (watched) =>
        {
            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddAdEvent(placement, offered: true, request: true, fill: true, show: true, complete: watched);
            onDone(watched);
        });
    }
}
