/*
 * Buy confirmation dialog for a price in soft currency and helium, or in helium only.
 * OpenBuyDialog stores the parent and purchase actions, writes the prices, picks which panels to
 * show from the inventory amounts, then activates the dialog. The buy buttons run the stored
 * action with the parent's ClosePurchaseDialog as its completion callback, close this dialog and
 * open the parent's purchase dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class BuyDialogWidget : MonoBehaviour
{
	public List<TextMeshProUGUI> softPrices;
	public List<TextMeshProUGUI> hardPrices;
	private System.Action<System.Action> softAction;
	private System.Action<System.Action> hardAction;
	public GameObject buyDialogEnough;
	public GameObject buyDialogNoCoins;
	public GameObject buyDialogNoHelium;
	public GameObject buyDialogNotEnough;
	public TextMeshProUGUI missingHelium;
	public bool onlyHelium;
	private IBuyDialogParent parent;

	public void OpenBuyDialog(IBuyDialogParent inParent, System.Action<System.Action> onSoftAction, System.Action<System.Action> onHardAction, int priceSoft, int priceHard)
	{
		parent = inParent;
		softAction = onSoftAction;
		hardAction = onHardAction;
		SetPrices(priceSoft, priceHard);
		CheckMoneyStatus(priceSoft, priceHard);
		gameObject.SetActive(true);
	}
	
	public void OpenBuyDialog(IBuyDialogParent inParent, System.Action<System.Action> onHardAction, int priceHard)
	{
		// The helium-only overload expects onlyHelium; if it is not set, it logs an error but
		// still opens.
		if (!onlyHelium)
		{
			Debug.LogError("Must be only helium set");
		}
		parent = inParent;
		hardAction = onHardAction;
		SetPrices(priceHard);
		CheckMoneyStatus(priceHard);
		gameObject.SetActive(true);
	}
	
	private void CheckMoneyStatus(int priceSoft, int priceHard)
	{
		var soft = AppStateManager.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Soft);
		var hard = AppStateManager.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Hard);
		// A price counts as met when the amount is at least the price, so equal amounts are
		// enough.
		var isSoftEnough = soft.amount >= priceSoft;
		var isHardEnough = hard.amount >= priceHard;
		
		// Example: 50 coins against a 100 price and 3 helium against a 10 price show the
		// not-enough panel with 7 missing helium. With only one currency short, the enough panel
		// shows with a marker for the missing one, coins being checked first.
		if (!isSoftEnough && !isHardEnough)
		{
			buyDialogEnough.SetActive(false);
			buyDialogNotEnough.SetActive(true);
			missingHelium.text = (priceHard - hard.amount).ToString();
		}
		else
		{
			buyDialogEnough.SetActive(true);
			buyDialogNotEnough.SetActive(false);
			
			buyDialogNoHelium.SetActive(false);
			buyDialogNoCoins.SetActive(false);
			if (!isSoftEnough)
			{
				buyDialogNoCoins.SetActive(true);
			}
			else
			{
				if (!isHardEnough)
				{
					buyDialogNoHelium.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Helium-only variant: being short of helium shows the not-enough panel with the shortfall;
	/// otherwise the enough panel shows with both markers off.
	/// </summary>
	private void CheckMoneyStatus( int priceHard)
	{
		var hard = AppStateManager.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Hard);
		var isHardEnough = hard.amount >= priceHard;

		if (!isHardEnough)
		{
			buyDialogEnough.SetActive(false);
			buyDialogNotEnough.SetActive(true);
			missingHelium.text = (priceHard - hard.amount).ToString();
		}
		else
		{
			buyDialogEnough.SetActive(true);
			buyDialogNotEnough.SetActive(false);
			
			buyDialogNoHelium.SetActive(false);
			buyDialogNoCoins.SetActive(false);
		}
	}

	private void SetPrices(int priceSoft, int priceHard)
	{
		foreach (var textMeshProUgui in softPrices)
		{
			textMeshProUgui.text = priceSoft.ToString();	
		}
		foreach (var textMeshProUgui in hardPrices)
		{
			textMeshProUgui.text = priceHard.ToString();	
		}
	}
	
	private void SetPrices(int priceHard)
	{
		foreach (var textMeshProUgui in hardPrices)
		{
			textMeshProUgui.text = priceHard.ToString();	
		}
	}

	public void CloseBuyDialog()
	{
		gameObject.SetActive(false);
	}

	public void OnBuyDialogSoft()
	{
		// The action receives ClosePurchaseDialog to call once it has finished.
		softAction(parent.ClosePurchaseDialog);
		CloseBuyDialog();
		parent.OpenPurchaseDialog();		
	}

	public void OnBuyDialogHard()
	{
		hardAction(parent.ClosePurchaseDialog);
		CloseBuyDialog();
		parent.OpenPurchaseDialog();		
	}
	
	/// <summary>
	/// Hands the player over to the parent's flow for lacking helium.
	/// </summary>
	public void OnBuyHelium()
	{
		CloseBuyDialog();
		parent.OnNotEnoughHelium();		
	}
}
