/*
 * Shows a received lootbox with a Spine skin chosen from the level reached, then routes onward
 * when its button is pressed. PreShow accepts a LootboxRecievedParams payload, which copies the XP
 * fields of an XPParams and adds whether the arena-unlocked screen follows. A JustGoBack payload,
 * or any other payload, makes the panel leave at once. GoBack sends JustGoBack when the router's
 * last call was to this same route, so a revisit is passed through without show or hide animation.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LootboxRecievedParams : XPParams {
    public bool showArenaUnlocked;

    public LootboxRecievedParams(XPParams b, bool inShowArenaUnlocked) {
        this.currentLevelLimit = b.currentLevelLimit;
        this.nextLevelLimit = b.nextLevelLimit;
        this.nextNextLevelLimit = b.nextNextLevelLimit;
        this.xpCurrent = b.xpCurrent;
        this.xpGained = b.xpGained;
        this.nextLevelNumber = b.nextLevelNumber;
        this.showArenaUnlocked = inShowArenaUnlocked;
    }
}

public class JustGoBack {
    public bool goBack = true;
}

public class LootboxRecieved : UIPanelBase {
    public SpineSkinController lootboxSkinController;
    private LootboxRecievedParams myParams;

    public override System.Collections.IEnumerator PreShow(RouteParams returnValue, object param = null) {

		PreShowStaticStuff();

		if (param is LootboxRecievedParams) {
			myParams = (LootboxRecievedParams)param;
            int lvl = myParams.nextLevelNumber;
			// Levels divisible by six, and level 2, get the epic skin: level 12 or 2 gives "epic",
			// level 7 gives "red".
			if (lvl % 6 == 0 || lvl == 2) {
                this.lootboxSkinController.SetSkin("epic");
            } else {
                this.lootboxSkinController.SetSkin("red");
            }

		} else if (param is JustGoBack) {
            // Both animations are skipped once so the panel can be passed straight through when it
            // is reached only to be left again.
            myPanelAnimation.SetSkipShowOnce();
            myPanelAnimation.SetSkipHideOnce();
            this.GoBack();
        } else {
            this.GoBack();
        }
        yield break;
    }

    private void GoBack() {
        RouteCall lastJustGo = SingletonBase<Router>.Instance.GetLastRouteCall();

        // Back navigation carries JustGoBack only when the last route call was to this panel's own
        // route.
        if (lastJustGo != null && lastJustGo.routeId == myRoute.id) {
            SingletonBase<Router>.Instance.GoBack(myRoute.id, new JustGoBack());
        } else {
            SingletonBase<Router>.Instance.GoBack(myRoute.id);
        }

    }

    public void ButtonPressed() {
        // myParams is only set from a LootboxRecievedParams payload; without it the button just
        // goes back.
        if (myParams != null) {
            if (myParams.showArenaUnlocked) {
                SingletonBase<Router>.Instance.StartRoute("ARENA_UNLOCKED", null, null);
            }
            else {
                this.GoBack();
            }
        } else {
            this.GoBack();
        }
    }
};
