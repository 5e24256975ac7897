/*
 * Shows a dialog when hard currency is short. OpenDialog stores the calling shop panel, writes the
 * shortfall and activates itself. The buy action closes the dialog and switches that panel to the
 * Helium tab.
 */
using UnityEngine;
using TMPro;

public class NotEnoughWidget : MonoBehaviour {

    public TextMeshProUGUI missingHelium;

    private ShopPanel parent;

    public void OpenDialog(ShopPanel inParent, int priceHard) {

        parent = inParent;

        CheckMoneyStatus(priceHard);

        gameObject.SetActive(true);

    }


    private void CheckMoneyStatus(int priceHard) {

        //Check balance:
        StateCurrency balanceHardState = SingletonBase<AppStateManager>.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Hard);

        // The shortfall is the price minus the current hard balance; for example, a price of 50
        // with 30 held shows 20.
        missingHelium.text = (priceHard - balanceHardState.amount).ToString();

    }

    public void CloseDialog() {

        gameObject.SetActive(false);

    }

    public void OnBuyHelium() {

        CloseDialog();
        parent.ChangeTab(ShopTabType.Helium);
    }

}
