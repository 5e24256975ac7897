/*
 * Extends the skin card with three SkinIndicator slots. Each slot shows another skin's unlock
 * state with a finished or unfinished quest-style pose. DrawAll refreshes all user skin states and
 * sets each indicator's pose. When the card's own skin has become unlocked since the last draw,
 * outside an initial draw and while no card holds the shared state, it plays the Unlock animation
 * instead of the base drawing. SetPrerequisites must run before the first draw, because DrawAll
 * reads each indicator's user skin.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class SkinIndicator {
    public SpineAnimationListQuests animation;

    public SpineSkinController skinController;

    public StateSkin skin;

    public StateUserSkin userSkin;

    /// <summary>
    /// Re-reads the user's state for this skin by name, so skin must be set first.
    /// </summary>
    public void RefreshUserSkin() {
        userSkin = AppStateManager.Instance.GetSkinList().GetSkin(skin.name);
    }
}

public class ShopSkinEntryBig : ShopSkinEntry {
    public SkinIndicator skin1;

    public SkinIndicator skin2;

    public SkinIndicator skin3;

    /// <summary>
    /// Unlock state seen at the previous draw. A change from false to true triggers Unlock once.
    /// </summary>
    bool lastUnlocked = false;

    public void SetPrerequisites(StateProductSkinGroup first, StateProductSkinGroup second, StateProductSkinGroup third) {
        skin1.skin = first.GetSkin();
        skin2.skin = second.GetSkin();
        skin3.skin = third.GetSkin();

        RefreshSkinStates();
    }

    public override void Init(StateProductSkinGroup inProduct, bool initial = false) {
        
        base.Init(inProduct, initial);
    }

    protected override void DrawAll(bool initial = false) {
        RefreshSkinStates();

        if (skin1.userSkin.IsUnlocked()) {
            skin1.animation.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.StaticFinished);
        } else {
            skin1.animation.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.StaticUnfinished);
        }

        if (skin2.userSkin.IsUnlocked()) {
            skin2.animation.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.StaticFinished);
        } else {
            skin2.animation.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.StaticUnfinished);
        }

        if (skin3.userSkin.IsUnlocked()) {
            skin3.animation.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.StaticFinished);
        } else {
            skin3.animation.PlayAnim(SpineAnimationListQuests.SpineAnimationQuests.StaticUnfinished);
        }

        // Example: the card's skin becomes unlocked while the card is shown. lastUnlocked is still
        // false, so Unlock plays instead of the base draw, and the next draw records true.
        if (userSkin.IsUnlocked() && !lastUnlocked && staticAnimationState == SkinAnimationState.None && !initial) {
            if (gameObject.activeSelf) {
                StartCoroutine(Unlock());
            }
        } else {
            // The initial flag is not passed on, so the base draw here is always non-initial.
            base.DrawAll();
        }

        lastUnlocked = userSkin.IsUnlocked();
    }

    private void RefreshSkinStates() {
        // The card's own skin is refreshed only after Init has set it; this field is the inherited
        // one, not an indicator's.
        if (userSkin != null) {
            userSkin = AppStateManager.Instance.GetSkinList().GetSkin(skin.name);
        }

        skin1.RefreshUserSkin();
        skin2.RefreshUserSkin();
        skin3.RefreshUserSkin();
    }

    protected override void SkinEventHandler(object sender, SkinEntryEvent e) {
        DrawAll(e.reinitialize);
    }
    
    void Update()
    {
        // When debug is set, keys 6, 7 and 8 start the unlock, deselect and equip animations
        // directly.
        if (!debug) {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha6)) {
            staticAnimationState = SkinAnimationState.WaitForUnlock;
            StartCoroutine(Unlock());
        }

        if (Input.GetKeyDown(KeyCode.Alpha7)) {
            StartCoroutine(DeselectAnimation());
        }

        if (Input.GetKeyDown(KeyCode.Alpha8)) {
            staticAnimationState = SkinAnimationState.WaitForUnlock;
            StartCoroutine(EquipAnimation());
        }
    }
}
