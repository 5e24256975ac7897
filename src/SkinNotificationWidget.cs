/*
 * Shows or hides a badge for new skins. On each enable a coroutine waits until the instantiator
 * has produced a widget with NotificationsInstantiable, then reads the inventory's new items.
 * Skins already seen are cleared and hidden when hideOnSeen is set, unseen ones show the badge,
 * and no new skins hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkinNotificationWidget : MonoBehaviour, INotificationWidgetListener
{
	public NotificationsInstantiator notificationsInstantiator = null;
	private NotificationsInstantiable notifications = null;
	
	public bool hideOnSeen = true;

	void OnEnable()
	{
		StartCoroutine(UpdateNotification());
	}

	void OnDisable()
	{
	}

	void OnSkinUpdate() {
		StartCoroutine( UpdateNotification() );
	}

	IEnumerator UpdateNotification() {
		// WaitUntil is checked once per frame, so the coroutine waits as long as myWidget or its
		// component is missing; deactivating the object ends it.
		yield return new WaitUntil( () => { return notificationsInstantiator.myWidget != null && notificationsInstantiator.myWidget.GetComponent<NotificationsInstantiable>() != null; } );
		notifications = notificationsInstantiator.myWidget.GetComponent<NotificationsInstantiable>();
		StateInventoryNewItems newItems = AppStateManager.Instance.GetInventory().GetNewItems();
		if ( newItems.skins != null && newItems.skins.Count > 0 ) {
			// Clearing happens only here, so seen skins keep the badge up when hideOnSeen is
			// false.
			if ( hideOnSeen && newItems.sawSkins ) {
				newItems.ClearSkins();
				notifications.HideNotification();
			} else {
				notifications.ShowNotification();
			}
		} else {
			notifications.HideNotification();
		}
	}
	public void NotificationClicked() {
		Debug.LogError("LootboxWidget notification clicked, but not implented");
	}
}
