/*
 * Shows one arena ticket product in the shop and buys it. SetProduct and SetShopPanel must run
 * before OnPurchase, which opens the shop panel's ticket buy dialog. That dialog hands back a
 * completion callback, which is called after the product purchase either succeeds or fails.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class ArenaTicketPurchaseWidget : MonoBehaviour
{
	public TranslationTextFormat amount;
	public bool isUnlimited;
	public TextMeshProUGUI price;
	public TextMeshProUGUI priceS;
	public GameObject particlesAndSound;
	private ShopPanel parent;
	private int ticketsType;
	
	private StateProduct product;

	public void SetProduct(StateProduct inProduct, int inTicketsType)
	{
		product = inProduct;
		// Stored one higher than the given index, so index 0 is reported to analytics as tickets
		// type "1".
		ticketsType = inTicketsType + 1;
		if (!isUnlimited)
		{
			amount.SetFormatArguments(new List<string>() {product.quantity.ToString()});
		}
		price.text = product.GetPriceAmount().ToString();
		priceS.text = product.GetPriceAmount().ToString();
	}

	public void SetShopPanel(ShopPanel inParent)
	{
		parent = inParent;
	}

	public void OnPurchase()
	{
		parent.OpenBuyDialogTickets((onComplete) =>
		{
			product.Purchase(() =>
			{
				ApiAnalytic.AnalyticEventBasic eventPurchase;
				eventPurchase = new ApiAnalytic.AnalyticEventBasic();
				eventPurchase.parameters.tickets_type = ticketsType.ToString();
				eventPurchase.parameters.product_id = product.id.ToString();
				eventPurchase.parameters.currency_type = StateCurrencyType.Hard.ToString();
				eventPurchase.parameters.amount = product.GetPriceAmount().ToString();
				ZenririoNetworkManager.Instance.apiAnalytic.AddBasicEvent("arena_ticket_purchase", eventPurchase, true);

				if (particlesAndSound != null)
				{
					particlesAndSound.SetActive(false);
					particlesAndSound.SetActive(true);
				}
				onComplete();
			}, () =>
			{
				onComplete();
			}, 1, null);
		}, product.GetPriceAmount());
	}
	
	void Awake()
	{
		// The effect is kept inactive until a purchase succeeds, and OnDisable turns it off again.
		if (particlesAndSound != null)
		{
			particlesAndSound.SetActive(false);
		}
	}

	private void OnDisable()
	{
		if (particlesAndSound != null)
		{
			particlesAndSound.SetActive(false);
		}
	}
}
