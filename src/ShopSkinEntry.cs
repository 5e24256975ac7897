/*
 * Drives one skin card in the shop. It shows the skin's name, prices and discount, switches
 * between locked and unlocked objects, plays Spine box animations and tweens for the locked
 * overlay and equip button, and handles the unlock and equip buttons. Init binds a product and
 * looks up the user's skin state, then DrawAll either picks a static pose or starts a deselect
 * animation. A static animation state is shared by every card, so while one card's purchase, equip
 * or their animation runs, all cards ignore their buttons and skip the pose part of DrawAll. When
 * a card finishes an equip or deselect animation, it raises the static skinEvents event, and every
 * enabled card redraws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using System;

public class ShopSkinEntry : MonoBehaviour, INotificationWidgetListener {
    /// <summary>
    /// Argument of the shared skin event. Its reinitialize value is passed to DrawAll as the
    /// initial flag, so true forces a static redraw that also clears the in-progress flags.
    /// </summary>
    public class SkinEntryEvent : System.EventArgs {
        public bool reinitialize;
        public SkinEntryEvent(bool inReinitialize) {
            reinitialize = inReinitialize;
        }
    }

    /// <summary>
    /// Held in the static staticAnimationState. WaitForUnlock means some card has a purchase, equip
    /// or follow-up animation running.
    /// </summary>
    public enum SkinAnimationState {
        None,
        WaitForUnlock
    }

    public TextMeshProUGUI skinNameBox;

    public TextMeshProUGUI skinNameFlag;

    public GameObject particlesAndSounds;

    [Space]
    public TextMeshProUGUI skinCostGold;

    public TextMeshProUGUI skinCostHelium;

    [Space]
    public NotificationsInstantiator notifications;

    public DiscountInstantiator discount;

    public RectTransform lockedGroup;

    /// <summary>
    /// Passed to FadeLockedGroupAnim during unlocking. A target value of 0 deactivates the group
    /// once the fade ends.
    /// </summary>
    public TweenParameters lockedGroupHide;

    /// <summary>
    /// Seconds of real time waited between the overlay fade and the Unlock animation, so time scale
    /// does not affect it.
    /// </summary>
    public float delayAfterUnlockHide;

    [Space]
    public RectTransform equipButton;

    public TweenParameters equipButtonShow;

    public TweenParameters equipButtonHide;

    [Space]
    public TweenParameters inUseShow;

    public TweenParameters inUseHide;

    public SpineSkinController skinController;

    public SkinData skinData;

    [Space]
    public SpineAnimationListSkinBox animationListSkinBox;

    [Space]
    public List<GameObject> lockedList = new List<GameObject>();

    public List<GameObject> unlockedList = new List<GameObject>();

    protected StateProductSkinGroup product;

    protected StateSkin skin;

    protected StateUserSkin userSkin;

    [Space]
    public bool debug;

    /// <summary>
    /// Whether the skin was selected at the last draw. A change from true to false makes DrawAll
    /// play the deselect animation instead of jumping straight to the static pose.
    /// </summary>
    protected bool lastSelected = false;

    /// <summary>
    /// This flag and the next are set while this card's unlock or deselect coroutine runs, so
    /// non-initial draws leave the animation alone. They are reset on enable and on an initial
    /// draw.
    /// </summary>
    protected bool unlockingInProgress = false;

    protected bool deselectingInProgress = false;

    /// <summary>
    /// True only on the card that started EquipAnimation or UnlockAndEquip. OnDisable then releases
    /// the shared state only if this card holds it.
    /// </summary>
    protected bool ownsAnimationState = false;

    public static SkinAnimationState staticAnimationState = SkinAnimationState.None;

    /// <summary>
    /// Static, so raising it reaches every card subscribed in OnEnable, the sender included.
    /// </summary>
    private static event System.EventHandler<SkinEntryEvent> skinEvents;

    // Use this for initialization
    void Awake() {
        // Starts hidden. SelectAnimation switches it off and on again.
        particlesAndSounds.SetActive(false);
    }
    
    /// <summary>
    /// Gets the skin from the product, the user's skin state by name and the display data by Spine
    /// id, then fills the name and price labels and draws. Only one discount badge is shown. The
    /// parts are checked in the order soft, hard, arena ticket, and the first non-null part decides
    /// even if its discount is zero. A discount of 12.6 shows as 13.
    /// </summary>
    public virtual void Init(StateProductSkinGroup inProduct, bool initial = false) {
        product = inProduct;
        skin = product.GetSkin();
        userSkin = AppStateManager.Instance.GetSkinList().GetSkin(skin.name);
        skinController.SetSkin(skin.name);
        skinData = GlobalSettings.Instance.GetSkinDataFromSpineID(skin.name);
        skinNameBox.text = skinData.skinName;
        skinNameFlag.text = skinData.skinName;

        // Price labels are optional. Each one is filled only when both the product part and the
        // label exist.
        if (product.soft != null && skinCostGold != null) {
            skinCostGold.text = product.soft.GetPriceAmount().ToString();
        }

        if (product.hard != null && skinCostHelium != null) {
            skinCostHelium.text = product.hard.GetPriceAmount().ToString();
        }

        DrawAll(initial);

        if (discount != null) {
            if (product.soft != null) {
                if (product.soft.GetDiscountAmount() > 0) {
                    discount.StartInstantiation(Mathf.RoundToInt(product.soft.GetDiscountAmount()));
                }
            }
            else if (product.hard != null) {
                if (product.hard.GetDiscountAmount() > 0) {
                    discount.StartInstantiation(Mathf.RoundToInt(product.hard.GetDiscountAmount()));
                }
            }
            else if (product.arenaTicket != null) {
                if (product.arenaTicket.GetDiscountAmount() > 0) {
                    discount.StartInstantiation(Mathf.RoundToInt(product.arenaTicket.GetDiscountAmount()));
                }
            }
        }
    }

    /// <summary>
    /// Subscribes to skin selection changes and to the shared event. It clears the in-progress
    /// flags so an interrupted earlier animation cannot block redraws. If a product was bound
    /// before, it redraws; Init gets no initial flag here, so that draw is non-initial.
    /// </summary>
    private void OnEnable() {
        AppStateManager.Instance.GetSkinList().AddSkinChangeListener(OnSkinSelection);
        skinEvents += SkinEventHandler;

        unlockingInProgress = false;
        deselectingInProgress = false;

        if (product != null) {
            Init(product);
        }

        if (notifications != null) {
            StartCoroutine(UpdateNotification());
        }
    }

    /// <summary>
    /// Waits until the notification widget and the user skin exist. It then shows the badge only if
    /// the inventory's new skins list contains this skin's id. It runs once per enable.
    /// </summary>
    IEnumerator UpdateNotification() {
        yield return new WaitUntil(() => { return notifications.myWidget != null && notifications.myWidget.GetComponent<NotificationsInstantiable>() != null && userSkin != null; });
        NotificationsInstantiable notif = notifications.myWidget.GetComponent<NotificationsInstantiable>();

        StateInventoryNewItems newItems = AppStateManager.Instance.GetInventory().GetNewItems();

        if (newItems.skins != null && newItems.skins.Exists(s => { return s.id == userSkin.id; })) {
            notif.ShowNotification();
        } else {
            notif.HideNotification();
        }

        yield break;
    }

    /// <summary>
    /// Unsubscribes from both sources. It resets the shared state only if this card owns it, so a
    /// card disabled mid-animation does not leave every card's buttons ignored.
    /// </summary>
    private void OnDisable() {
        AppStateManager.Instance.GetSkinList().RemoveSkinChangeListener(OnSkinSelection);
        skinEvents -= SkinEventHandler;
        if (ownsAnimationState) {
            ownsAnimationState = false;
            staticAnimationState = SkinAnimationState.None;
        }
        particlesAndSounds.SetActive(false);
    }

    protected virtual void SkinEventHandler(object sender, SkinEntryEvent e) {
        DrawAll(e.reinitialize);
    }

    /// <summary>
    /// Runs on any skin selection change. It redraws only when a product is bound and this skin is
    /// unlocked, so locked cards ignore these changes.
    /// </summary>
    protected void OnSkinSelection() {
        if (product != null && userSkin.IsUnlocked()) {
            Init(product);
        }
    }

    /// <summary>
    /// After a null check it always syncs the locked and unlocked object lists first. While any
    /// card holds the shared state, it stops there. An initial draw sets the pose, overlay and
    /// equip button directly. A non-initial draw does nothing while this card's unlock or deselect
    /// runs.
    /// </summary>
    protected virtual void DrawAll(bool initial = false) {
        if (userSkin == null) {
            return;
        }

        foreach (GameObject l in lockedList) {
            if (l != null) {
                l.SetActive(!userSkin.IsUnlocked());
            }
        }

        foreach (GameObject l in unlockedList) {
            if (l != null) {
                l.SetActive(userSkin.IsUnlocked());
            }
        }

        if (staticAnimationState != SkinAnimationState.None)
            return;

        if (initial) {
            if (userSkin.IsUnlocked()) {
                HideLockedGroupImmediate();
                if (userSkin.selected) {
                    lastSelected = true;
                    animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.UnlockedSelectedStatic);
                    HideEquipButtonImmediate();
                }
                else {
                    lastSelected = false;
                    animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.UnlockedUnselectedStatic);
                    ShowEquipButtonImmediate();
                }
            }
            else {
                lastSelected = false;
                animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.Locked);
                ShowLockedGroupImmediate();
                HideEquipButtonImmediate();
            }

            unlockingInProgress = false;
            deselectingInProgress = false;
        }
        else {
            if (!unlockingInProgress && !deselectingInProgress) {
                if (userSkin.IsUnlocked()) {
                    HideLockedGroupImmediate();
                    if (userSkin.selected) {
                        animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.UnlockedSelectedStatic);
                        HideEquipButtonImmediate();
                        lastSelected = true;
                    }
                    else {
                        
                        // Example: the user equips another skin, so this card goes from selected
                        // to unselected. lastSelected is still true, so the card plays the
                        // deselect animation and keeps deselectingInProgress set until
                        // DeselectAnimation ends and raises the shared event.
                        if (lastSelected) {
                            deselectingInProgress = true;
                            StartCoroutine(DeselectAnimation());
                        } else {
                            animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.UnlockedUnselectedStatic);
                            ShowEquipButtonImmediate();
                        }
                        lastSelected = false;
                    }
                }
                else {
                    lastSelected = false;
                    animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.Locked);
                    ShowLockedGroupImmediate();
                    HideEquipButtonImmediate();
                }
            }
        }
    }

    /// <summary>
    /// Optionally shrinks the equip button first, then plays the select animation and restarts the
    /// particles and sounds. With waitForEnd it counts animation list events, returns after two,
    /// and removes its listener.
    /// </summary>
    protected IEnumerator SelectAnimation(bool scaleDownEquipButton = true, bool waitForEnd = false) {
        if (scaleDownEquipButton) {
            yield return StartCoroutine(ScaleEquipButtonAnim(equipButtonHide));
        }

        int finished = 0;

        EventHandler<SpineAnimationList.AnimationListEvent> handler = (object s, SpineAnimationList.AnimationListEvent e) => 
        {
            finished++;
        };
        
        if (waitForEnd) {
            animationListSkinBox.AddListener(handler);
        }

        animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.UnlockedSelect);
        // Deactivating first makes the activation take effect even when the object was already
        // active.
        particlesAndSounds.SetActive(false);
        particlesAndSounds.SetActive(true);

        if (waitForEnd) {
            yield return new WaitUntil(() => { return finished >= 2; });
            animationListSkinBox.RemoveListener(handler);
        }
    }

    /// <summary>
    /// Plays the deselect pose and brings the equip button back after two animation list events. It
    /// then clears deselectingInProgress before raising the shared event, so the resulting redraws
    /// are not blocked by this card's flag.
    /// </summary>
    protected IEnumerator DeselectAnimation() {
        animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.UnlockedDeselect);

        yield return StartCoroutine(ShowEquipButtonAfterAnimation());
        deselectingInProgress = false;

        skinEvents(this, new SkinEntryEvent(false));
    }

    /// <summary>
    /// Runs unlock and select on one event counter. It fades out the locked overlay, waits
    /// delayAfterUnlockHide, plays Unlock and waits for two events. It then starts SelectAnimation
    /// without the button shrink or its own listener and waits until the count reaches four,
    /// because this handler also counts the select animation's two events.
    /// </summary>
    protected IEnumerator UnlockAndEquipAnimation() {
        unlockingInProgress = true;
        // Set up front because the sequence ends with the skin equipped. A later unselect then
        // plays the deselect animation.
        lastSelected = true;
        HideEquipButtonImmediate();

        yield return StartCoroutine(FadeLockedGroupAnim(lockedGroupHide));

        yield return new WaitForSecondsRealtime(delayAfterUnlockHide);

        int finished = 0;

        EventHandler<SpineAnimationList.AnimationListEvent> handler = (object s, SpineAnimationList.AnimationListEvent e) =>
        {
            finished++;
        };
        animationListSkinBox.AddListener(handler);
        animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.Unlock);
        yield return new WaitUntil(() => { return finished >= 2; });
        StartCoroutine(SelectAnimation(false, false));
        yield return new WaitUntil(() => { return finished >= 4; });
        unlockingInProgress = false;
        animationListSkinBox.RemoveListener(handler);

    }

    /// <summary>
    /// Hides the button at zero scale and waits for two animation list events. It then starts the
    /// grow tween without waiting for it to finish.
    /// </summary>
    protected IEnumerator ShowEquipButtonAfterAnimation() {
        equipButton.localScale = Vector3.zero;
        equipButton.gameObject.SetActive(false);

        int finished = 0;

        EventHandler<SpineAnimationList.AnimationListEvent> handler = (object s, SpineAnimationList.AnimationListEvent e) =>
        {
            finished++;
        };

        animationListSkinBox.AddListener(handler);
        yield return new WaitUntil(() => { return finished >= 2; });
        StartCoroutine(ScaleEquipButtonAnim(equipButtonShow));
        animationListSkinBox.RemoveListener(handler);
    }

    protected void ShowEquipButtonImmediate() {
        equipButton.localScale = Vector3.one;
        equipButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// A target of exactly 1 activates the button at zero scale before growing it. A target of
    /// exactly 0 deactivates it after the shrink. Any other target only tweens, since the
    /// comparisons are exact.
    /// </summary>
    protected IEnumerator ScaleEquipButtonAnim(TweenParameters anim) {
        if (anim.value == 1.0f) {
            equipButton.localScale = Vector3.zero;
            equipButton.gameObject.SetActive(true);
        }

        yield return equipButton.DOScale(anim).WaitForCompletion();

        if (anim.value == 0.0f) {
            equipButton.localScale = Vector3.zero;
            equipButton.gameObject.SetActive(false);
        }
    }

    protected void HideEquipButton() {
        StartCoroutine(ScaleEquipButtonAnim(equipButtonHide));
    }

    protected void HideEquipButtonImmediate() {
        equipButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Needs a CanvasGroup on lockedGroup. Alpha is set together with the active state, so a later
    /// fade starts from a known value.
    /// </summary>
    protected void ShowLockedGroupImmediate() {
        ((CanvasGroup)lockedGroup.GetComponent(typeof(CanvasGroup))).alpha = 1.0f;
        lockedGroup.gameObject.SetActive(true);
    }

    protected void HideLockedGroupImmediate() {
        ((CanvasGroup)lockedGroup.GetComponent(typeof(CanvasGroup))).alpha = 0.0f;
        lockedGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same pattern as ScaleEquipButtonAnim, applied to the CanvasGroup alpha: activate before
    /// fading in to 1, deactivate after fading out to 0.
    /// </summary>
    protected IEnumerator FadeLockedGroupAnim(TweenParameters anim) {
        if (anim.value == 1.0f) {
            lockedGroup.gameObject.SetActive(true);
        }

        yield return ((CanvasGroup)lockedGroup.GetComponent(typeof(CanvasGroup))).DOFade(anim).WaitForCompletion();

        if (anim.value == 0.0f) {
            lockedGroup.gameObject.SetActive(false);
        }
    }

    public void NotificationClicked() {
        Debug.Log("Skin notification not implemented");
    }

    /// <summary>
    /// Ignored while any card holds the shared state. It logs a click event, then opens the parent
    /// shop panel's buy dialog with the soft and hard prices and one handler per currency. Each
    /// handler claims the shared state and buys its part. On success it re-reads the user skin: if
    /// the skin is unlocked and the card is active, UnlockAndEquip runs and releases the state when
    /// done; otherwise the state is released at once. Every path calls onComplete.
    /// </summary>
    public void OnUnlockButton() {
        if (staticAnimationState != SkinAnimationState.None) {
            return;
        }
        // A price stays zero when that currency part is missing, and both prices go to the dialog.
        int cost = 0;
        int hardCost = 0;
        
        if (product.soft != null)
        {
            cost = product.soft.GetPriceAmount();
        }


        if (product.hard != null)
        {
            hardCost = product.hard.GetPriceAmount();
        }

        ApiAnalytic.AnalyticEventBasic ev;

        ev = new ApiAnalytic.AnalyticEventBasic();
        ev.parameters.skin_id = skin.id.ToString();
        ev.parameters.skin_name = skin.name;
        ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("skin_unlock_click", ev, false);

        GetComponentInParent<ShopPanel>().OpenBuyDialog((onComplete) =>
        {
            if (product.soft != null) {
                staticAnimationState = SkinAnimationState.WaitForUnlock;
                product.soft.Purchase(() =>
                {
                    ApiAnalytic.AnalyticEventBasic ev2;

                    ev2 = new ApiAnalytic.AnalyticEventBasic();
                    ev2.parameters.skin_id = skin.id.ToString();
                    ev2.parameters.skin_name = skin.name;
                    ev2.parameters.product_id = product.soft.id.ToString();
                    ev2.parameters.currency_type = StateCurrencyType.Soft.ToString();
                    ev2.parameters.amount = product.soft.GetPriceAmount().ToString();

                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("skin_purchase", ev2, true);
                    // Re-read after the purchase. IsUnlocked below decides between animating and
                    // releasing the state.
                    userSkin = AppStateManager.Instance.GetSkinList().GetSkin(skin.name);
                    if (userSkin.IsUnlocked()) {
                        if (gameObject.activeInHierarchy) {
                            StartCoroutine(UnlockAndEquip());
                        }
                        else {
                            // An inactive object cannot start coroutines, so the selection is
                            // recorded and the shared state is released without animation.
                            lastSelected = true;
                            staticAnimationState = SkinAnimationState.None;
                        }
                    }
                    else {
                        staticAnimationState = SkinAnimationState.None;
                    }

                    onComplete();
                }, () =>
                {
                    staticAnimationState = SkinAnimationState.None;
                    onComplete();
                }, 1, null);
            }
            else {
                onComplete();
            }
        }, (onComplete) =>
        {
            if (product.hard != null) {
                staticAnimationState = SkinAnimationState.WaitForUnlock;
                product.hard.Purchase(() =>
                {
                    ApiAnalytic.AnalyticEventBasic ev2;

                    ev2 = new ApiAnalytic.AnalyticEventBasic();
                    ev2.parameters.skin_id = skin.id.ToString();
                    ev2.parameters.skin_name = skin.name;
                    ev2.parameters.product_id = product.hard.id.ToString();
                    ev2.parameters.currency_type = StateCurrencyType.Hard.ToString();
                    ev2.parameters.amount = product.hard.GetPriceAmount().ToString();

                    ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("skin_purchase", ev2, true);
                    userSkin = AppStateManager.Instance.GetSkinList().GetSkin(skin.name);
                    if (userSkin.IsUnlocked()) {
                        if (gameObject.activeInHierarchy) {
                            StartCoroutine(UnlockAndEquip());
                        }
                        else {
                            lastSelected = true;
                            staticAnimationState = SkinAnimationState.None;
                        }
                    }
                    else {
                        staticAnimationState = SkinAnimationState.None;
                    }

                    onComplete();
                }, () => {
                    staticAnimationState = SkinAnimationState.None;
                    onComplete();
                }, 1, null);
            }
            else {
                onComplete();
            }
        }, cost, hardCost);
    }

    /// <summary>
    /// Claims the shared state before the select request, so no card can start another action
    /// meanwhile. On failure the state is released. On success the equip animation runs, or the
    /// state is released directly if the card is inactive.
    /// </summary>
    public void OnEquipButton() {
        if (staticAnimationState != SkinAnimationState.None) {
            return;
        }

        staticAnimationState = SkinAnimationState.WaitForUnlock;

        AppStateManager.Instance.GetSkinList().SelectSkin(userSkin, () =>
        {
            ApiAnalytic.AnalyticEventBasic ev;

            ev = new ApiAnalytic.AnalyticEventBasic();
            ev.parameters.skin_id = skin.id.ToString();
            ev.parameters.skin_name = skin.name;

            ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("skin_equiped", ev, false);

            if (gameObject.activeInHierarchy) {
                StartCoroutine(EquipAnimation());
            }
            else {
                lastSelected = true;
                staticAnimationState = SkinAnimationState.None;
            }
        }, () =>
        {
            staticAnimationState = SkinAnimationState.None;
        });
    }

    /// <summary>
    /// Marks ownership so OnDisable can release the state if the card goes away mid-animation. It
    /// waits for the full select animation, including the button shrink, then releases the state
    /// and raises the shared event for a non-initial redraw of every card.
    /// </summary>
    protected IEnumerator EquipAnimation() {
        ownsAnimationState = true;
        yield return StartCoroutine(SelectAnimation(true, true));

        ownsAnimationState = false;
        staticAnimationState = SkinAnimationState.None;

        skinEvents(this, new SkinEntryEvent(false));
    }

    /// <summary>
    /// Same ownership and release pattern as EquipAnimation, wrapped around the unlock and select
    /// sequence.
    /// </summary>
    protected IEnumerator UnlockAndEquip() {
        ownsAnimationState = true;
        yield return StartCoroutine(UnlockAndEquipAnimation());

        ownsAnimationState = false;
        staticAnimationState = SkinAnimationState.None;

        skinEvents(this, new SkinEntryEvent(false));
    }

    /// <summary>
    /// Unlock without equip. It runs the same fade, delay and Unlock animation as
    /// UnlockAndEquipAnimation but leaves lastSelected false. It clears unlockingInProgress after
    /// two events, then grows the equip button. It never changes the shared state.
    /// </summary>
    protected IEnumerator Unlock() {
        unlockingInProgress = true;
        lastSelected = false;
        HideEquipButtonImmediate();

        yield return StartCoroutine(FadeLockedGroupAnim(lockedGroupHide));

        yield return new WaitForSecondsRealtime(delayAfterUnlockHide);

        int finished = 0;

        EventHandler<SpineAnimationList.AnimationListEvent> handler = (object s, SpineAnimationList.AnimationListEvent e) =>
        {
            finished++;
        };
        animationListSkinBox.AddListener(handler);
        animationListSkinBox.PlayAnim(SpineAnimationListSkinBox.SpineAnimationSkinBox.Unlock);
        yield return new WaitUntil(() => { return finished >= 2; });
        unlockingInProgress = false;
        animationListSkinBox.RemoveListener(handler);
        yield return StartCoroutine(ScaleEquipButtonAnim(equipButtonShow));
    }

    /// <summary>
    /// Lets other code make every subscribed card redraw. The event argument decides whether that
    /// draw is initial.
    /// </summary>
    public static void SendSkinEvent(GameObject go, SkinEntryEvent e) {
        skinEvents(go, e);
    }
}
