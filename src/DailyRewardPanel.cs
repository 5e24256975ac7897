/*
 * Shows the once-a-day gold reward and offers an ad to multiply it. PreShow may first refresh the
 * user's boxes from the network, stores a route to return to, and starts a spinning counter if a
 * reward is available. PostShow opens the reward. When the open succeeds it applies the reward,
 * and OpenRewardAnim stops the counter on the amount and reveals the ad button. A successful ad
 * reports the loot, counts up to the multiplied amount, and leaves via GoBack with a
 * GoldRecievedParams. When no reward is available, Init shows a countdown to the next UTC midnight
 * instead.
 */
using System.Collections;
using System.Linq;
using static ApiUserBox;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A return route; passing one also makes PreShow refresh the boxes first.
/// </summary>
public class DailyRewardParam : GoBackTo
{
    public DailyRewardParam(string st) : base(st)
    {
    }
}

public class DailyRewardPanel : UIPanelBase
{
    public RectTransform adButton;
    public TweenParameters adButtonShow;
    public TweenParameters adButtonHide;
    [Space] public TranslationTextFormat adButtonText;
    public CountUpWidget countUpWidget;
    public GameObject adFooter;
    public TranslationTextFormat footerText;
    public GameObject goldRewardGroup;
    public ParticleSystem particles;
    [Space] public GameObject goldImage;
    public GameObject timeFooter;
    public TimeText timeLeft;
    public float countDuration = 1.0f;
    /// <summary>
    /// Ad multiplier; replaced in PreShow by the reward quantity plus one.
    /// </summary>
    private int adModifier = 3;
    public float afterAdPause = 0.5f;
    public float beforeGoingBackPause = 1f;
    /// <summary>
    /// Unscaled time at which the counter started cycling, used to enforce minCycleTime.
    /// </summary>
    private float cyclingStartTime;
    /// <summary>
    /// Base reward shown in the texts until the real amount arrives from the opened reward.
    /// </summary>
    private float goldAmmount = 100;
    private GoldRecievedParams goldRecieved;
    private GoBackTo goBackTo;
    private BoxLoot myLoot;
    public float minCycleTime = 1f;
    public override IEnumerator PreShow(RouteParams returnValue, System.Object param = null)
    {
        PreShowStaticStuff();

        // DailyRewardParam derives from GoBackTo, so it is also stored as goBackTo below.
        if (param is DailyRewardParam)
        {
            yield return StartCoroutine(WaitForParam((DailyRewardParam)param));
        }

        // Stops coroutines left from an earlier showing before fresh state is set up.
        StopAllCoroutines();
        particles.Stop();

        if (param is GoBackTo)
        {
            goBackTo = (GoBackTo)param;
        } else
        {
            goBackTo = null;
        }

        goldRecieved = new GoldRecievedParams();
        // Gold balance before the reward, passed back to the previous route with the amount
        // received.
        goldRecieved.goldCurrent = SingletonBase<AppStateManager>.Instance.GetInventory()
            .GetCurrencyByType(StateCurrencyType.Soft).amount;

        Init(SingletonBase<AppStateManager>.Instance.GetInventory().IsDailyRewardAvailable());

        if (SingletonBase<AppStateManager>.Instance.GetInventory().IsDailyRewardAvailable())
        {
            var reward = SingletonBase<AppStateManager>.Instance.GetRewardList()
                .GetRewardByRewardType(StateRewardType.DailyRewardVideoWatch);
            // E.g. a quantity of 2 gives a ×3 multiplier.
            adModifier = reward.quantity + 1;
            cyclingStartTime = Time.unscaledTime;
            // The counter spins until OpenRewardAnim stops it on the real amount.
            countUpWidget.CycleNumbers(3);
        }
    }

    private IEnumerator WaitForParam(DailyRewardParam param)
    {
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn));
        bool networkDone = false;
        Debug.Log("Waiting for boxes");
        // Both the success and the failure callback set the flag, so the wait ends either way;
        // WaitUntil checks it once per frame.
        SingletonBase<ZenririoNetworkManager>.Instance.GetUserBoxes(() =>
        {
            networkDone = true;
        }, () =>
        {
            networkDone = true;
        });
        yield return new WaitUntil(() => networkDone);
        Debug.Log("Waiting for boxes done");
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
    }

    public override void PostShow(RouteParams returnValue, System.Object param = null)
    {
        base.PostShow(returnValue, param);

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));

        if (SingletonBase<AppStateManager>.Instance.GetInventory().IsDailyRewardAvailable())
        {
            var daily = SingletonBase<AppStateManager>.Instance.GetInventory().GetDailyReward();
            // Opening is asynchronous; the counter keeps spinning until the callback starts
            // OpenRewardAnim.
            daily.Open((reward, suc) =>
            {
                if (suc)
                {
                    var analyticEventPermanentUpgradeBasic = new ApiAnalytic.AnalyticEventBasic();
                    analyticEventPermanentUpgradeBasic.parameters.product_id = daily.id.ToString();
                    analyticEventPermanentUpgradeBasic.parameters.amount = reward.rewards.GetDailyCoinAmount().ToString();
                    analyticEventPermanentUpgradeBasic.parameters.currency_type =
                        "soft";
                    SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic
                        .AddBasicEvent("daily_reward_open",
                            analyticEventPermanentUpgradeBasic);

                    goldAmmount = reward.rewards.GetDailyCoinAmount();
                    goldRecieved.ammountRecieved = (int) goldAmmount;
                    // The first soft-currency loot is kept so AfterAd can report the ad bonus
                    // against it; without one, no ad event is sent.
                    var softLoot = reward.rewards.userBoxItemLoots.FirstOrDefault(l => l.loot.rewardedCurrencyType == StateCurrencyType.Soft);
                    if (softLoot != null)
                    {
                        myLoot = softLoot.loot;
                    }
                    reward.ApplyReward();

                    StartCoroutine(OpenRewardAnim());
                    
                }
                else
                {
                    Debug.LogError("Failed GetDailyReward().Open()");
                }
            });
        }       
    }

    IEnumerator OpenRewardAnim()
    {
        // Unscaled time keeps the spin visible for at least minCycleTime seconds, measured from
        // PreShow, even when the game is paused or the server answers quickly.
        while (Time.unscaledTime - cyclingStartTime < minCycleTime)
        {
            yield return null;
        }
        countUpWidget.StopCycling(goldAmmount);
        particles.Play();
        SoundManager.Play(SoundEventType.Win);
        ShowAdButton();
        // Refreshes the texts with the real gold amount, e.g. 100 gold with ×3 shows 300 on the
        // button and 3 in the footer.
        Init(true);
    }

    void ShowAdButton()
    {
        adButton.DOAnchorPosY(adButtonShow);
    }

    void HideAdButton()
    {
        adButton.DOAnchorPosY(adButtonHide);
    }

    /// <summary>
    /// Switches between the claimable view (ad button, footer, gold group) and the already-claimed
    /// view (gold image, countdown). When available is true it also parks the ad button at its
    /// hidden Y, ready for the show tween, and logs an ad analytic event.
    /// </summary>
    public void Init(bool available)
    {
        if (available)
        {
            adButton.anchoredPosition = new Vector2(adButton.anchoredPosition.x, adButtonHide.value);
            //Analytics
            SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic.AddAdEvent(
                "daily_reward",
                false,
                true,
                false,
                false,
                false,
                false);
        }
        adButton.gameObject.SetActive(available);
        adButtonText.SetFormatArguments(new System.Collections.Generic.List<string>() { (goldAmmount*adModifier).ToString() });
        footerText.SetFormatArguments(new System.Collections.Generic.List<string>() { (adModifier).ToString() });
        adFooter.SetActive(available);
        goldRewardGroup.SetActive(available);
        goldImage.SetActive(!available);
        timeFooter.SetActive(!available);
        timeLeft.gameObject.SetActive(!available);
        if (!available)
        {
            // Adds one second to the time until UTC midnight.
            timeLeft.SetTime(RabbitUtils.TimeTillUTCMidnight() + 1.0f);
        }
    }

    public void WatchAd()
    {
        // The callback runs for both outcomes, so the panel always leaves through AfterAd.
        SingletonBase<AdsManager>.Instance.ShowVideo(delegate (bool success)
        {
            StartCoroutine(AfterAd(success));
        }, "daily_reward");
    }

    IEnumerator AfterAd(bool success = false)
    {
        // Re-enables UI input.
        InputManager.uiInputDisabled = false;
        adButton.gameObject.SetActive(false);
        if (success)
        {
            if (myLoot != null)
            {
                SingletonBase<ZenririoNetworkManager>.Instance.apiEvent.SendEvent((succ) =>
                {
                    Debug.Log(succ);
                }, ApiEvent.EventType.DailyRewardVideoWatch, myLoot);

                var analyticEventPermanentUpgradeBasic = new ApiAnalytic.AnalyticEventBasic();
                analyticEventPermanentUpgradeBasic.parameters.amount = ((int) (goldAmmount * adModifier)).ToString();
                analyticEventPermanentUpgradeBasic.parameters.currency_type =
                    "soft";
                SingletonBase<ZenririoNetworkManager>.Instance.apiAnalytic
                    .AddBasicEvent("daily_reward_video_watch",
                        analyticEventPermanentUpgradeBasic);

                // Cleared so the video-watch event and analytics are sent once per reward.
                myLoot = null;
            }
            yield return new WaitForSecondsRealtime(afterAdPause);
            // Restarts the count from the base reward, e.g. 100 counting up to 300 with ×3 over
            // countDuration.
            countUpWidget.SetInitialValue(goldAmmount);
            // Stops emission, waits one frame, then plays again, so the burst restarts visibly.
            particles.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            yield return null;
            particles.Play();
            SoundManager.Play(SoundEventType.Win);
            // Records the multiplied amount, e.g. 300, replacing the base amount.
            goldRecieved.ammountRecieved = (int) (goldAmmount * adModifier);
            // Waits for the count-up tween to complete before the final pause.
            yield return countUpWidget.StartCounting(goldAmmount*adModifier, countDuration).WaitForCompletion();
        }
        yield return new WaitForSecondsRealtime(beforeGoingBackPause);
        GoBack(goldRecieved);
    }

    public void GoBack()
    {
        GoBack(null);
    }

    /// <summary>
    /// With no stored route, returns through the router to the previous route; otherwise starts the
    /// stored route. A non-null argument always sends this panel's goldRecieved, and a null
    /// argument sends null.
    /// </summary>
    public void GoBack(GoldRecievedParams gold = null)
    {
        if (goBackTo == null)
        {
            if (gold == null)
            {
                SingletonBase<Router>.Instance.GoBack(GetComponent<Route>().id, gold);
            }
            else
            {
                SingletonBase<Router>.Instance.GoBack(GetComponent<Route>().id, goldRecieved);
            }
        } else
        {
            if (gold == null)
            {
                SingletonBase<Router>.Instance.StartRoute(goBackTo.routeName, gold, false, false);
            }
            else
            {
                SingletonBase<Router>.Instance.StartRoute(goBackTo.routeName, goldRecieved, false, false);
            }
        }

        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            // Escape leaves without passing gold.
            GoBack();
        }
    }
}
