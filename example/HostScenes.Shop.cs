// What UIRoot's scene holds beside the routes (its always loaded overlays), what the shop's panel holds beside its script's
// references (the helium and ticket tabs), the buy dialogs' price labels, and the billing plug-in's settings: the store products
// that the game server sells.
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using TMPro;
using UnityEngine;
using VoxelBusters.NativePlugins;

public static partial class HostScenes
{
	/// <summary>The overlays of UIRoot, above every panel.</summary>
	static readonly System.Type[] overlays = { typeof(ExperienceOverlay), typeof(LootboxOverlay), typeof(AchievementOverlay), typeof(FakeAdOverlay) };

	/// <summary>The store products as the plug-in's settings list them: the server's helium packs, by store id.</summary>
	static readonly BillingProduct[] storeProducts =
	{
		new BillingProduct { ProductIdentifier = "helium_100", Price = 0.99f, CurrencyCode = "EUR" },
		new BillingProduct { ProductIdentifier = "helium_550", Price = 4.99f, CurrencyCode = "EUR" },
	};

	static void BillingSettings() => NPSettings.Billing.Products = storeProducts;

	/// <summary>The arena ticket packs that the server sells for helium, by quantity: one widget each on the shop's ticket tab.</summary>
	static readonly int[] ticketPacks = { 1, 5 };

	/// <summary>UIRoot's always loaded entries, one per overlay after the routes, and their holder.</summary>
	static void Overlays(UIRoot ui)
	{
		const UIPanelTags tag = UIPanelTags.AlwaysLoaded;
		ui.panels.AddRange(overlays.Select((t, i) => new UIPanelEntry { routeID = t.Name, objectName = t.Name, tag = tag, index = ui.panels.Count + i }));
		ui.tagPanelHolders.Add(new UIPanelTagEntry { tag = tag, objectName = tag + "Panels", fullPath = HolderPath(tag) });
		AssetBundleManager.RegisterAsset(HolderBundle, HolderPath(tag), () =>
		{
			GameObject g = Inactive(tag + "Panels");
			var holder = g.AddComponent<UIHolder>();
			holder.uiTag = tag;
			holder.panels = overlays.Select(t => new UIholderEntry { panel = Overlay(g, t), routeId = t.Name, panelName = t.Name }).ToList();
			return g;
		});
	}

	/// <summary>An overlay: its own canvas sorted above the panels, its panel kept off screen above until it slides in.</summary>
	static GameObject Overlay(GameObject holder, System.Type t)
	{
		GameObject panel = Child(holder.transform, t.Name);
		panel.AddComponent<RectTransform>();
		var canvas = panel.AddComponent<Canvas>();
		(canvas.overrideSorting, canvas.sortingOrder) = (true, 100);
		Component c = Add(panel, t, 2);
		if (c is ExperienceOverlay xp) (xp.panelShow.value, xp.panelHide.value) = (0f, 300f);
		if (c is AchievementOverlay trophy) (trophy.panelShow.value, trophy.panelHide.value) = (0f, 300f);
		return panel;
	}

	/// <summary>The shop's helium tab: the packs' list, its entry prefab and loading dialog, shown with the helium tab. The ticket tab
	/// (hidden until chosen): a pack widget per ticket pack, its amount's text key set and its button buying the pack.</summary>
	static void Shop(ShopPanel shop)
	{
		const string path = "Assets/Prefabs/ShopHeliumEntry.prefab";
		AssetBundleManager.RegisterAsset(HolderBundle, path, () =>
		{
			GameObject g = Inactive("ShopHeliumEntry");
			g.AddComponent<RectTransform>();
			Add(g, typeof(ShopHeliumEntry), 2);
			return g;
		});
		GameObject tab = Child(shop.transform, "HeliumTab");
		var helium = tab.AddComponent<HeliumTabWidget>();
		helium.shopEntry = ((GameObject)AssetBundleManager.LoadAssetWithName(HolderBundle, path, typeof(GameObject))).GetComponent<ShopHeliumEntry>();
		Wire(helium, 2);
		shop.heliumTabActivate.Add(tab);
		GameObject tickets = Child(shop.transform, "TicketsTab");
		tickets.SetActive(false);
		foreach (int pack in ticketPacks)
		{
			var widget = (ArenaTicketPurchaseWidget)Add(Child(tickets.transform, "Tickets" + pack), typeof(ArenaTicketPurchaseWidget), 2);
			widget.amount.translationKey = "shop_arena_ticket_amount";
			Click(widget.gameObject, widget.OnPurchase);
			shop.tickets.Add(widget);
		}
		shop.ticketsTabActivate.Add(tickets);
	}

	/// <summary>A buy dialog's price labels: gold and helium, or helium alone on the helium-only dialogs, the shop's ticket dialog and
	/// the alternate death panel's, which is opened for helium only.</summary>
	static void BuyDialog(BuyDialogWidget dialog)
	{
		dialog.onlyHelium = dialog.name == nameof(ShopPanel.buyDialogTickets) || dialog.transform.parent.GetComponent<DeathPanelAlternate>() != null;
		if (!dialog.onlyHelium) dialog.softPrices.Add(Child(dialog.transform, "SoftPrice").AddComponent<TextMeshProUGUI>());
		dialog.hardPrices.Add(Child(dialog.transform, "HardPrice").AddComponent<TextMeshProUGUI>());
	}
}
