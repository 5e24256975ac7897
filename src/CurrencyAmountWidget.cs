/*
 * Shows the amount of one inventory currency. It resolves the StateCurrency from AppStateManager
 * on first use and rewrites the text whenever that currency reports an update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CurrencyAmountWidget : MonoBehaviour
{
	public StateCurrencyType currencyType;
	public TextMeshProUGUI text;
	private StateCurrency currency;

	private void Start()
	{
		UpdateCurrency();
	}

	private void OnEnable()
	{
		UpdateCurrency();
		
		// Listening starts only if the lookup above found the currency.
		if (currency != null)
			currency.AddUpdateListener(UpdateCurrency);
	}

	private void OnDisable()
	{
		if (currency != null)
			currency.RemoveUpdateListener(UpdateCurrency);
	}

	public void UpdateCurrency()
	{
		if (text == null)
			text = GetComponent<TextMeshProUGUI>();

		if (currency == null)
			currency = SingletonBase<AppStateManager>.Instance.GetInventory().GetCurrencyByType(currencyType);

		if (text != null && currency != null)
			text.text = currency.amount.ToString();
	}
}
