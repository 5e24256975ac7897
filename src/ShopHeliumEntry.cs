/*
 * Shows one helium pack in the shop and starts its purchase. Init must run before the buy button
 * is used: it stores the entry data, the state and billing products and the owning panel, shows
 * only the image whose type matches the data, and fills the labels from the data, the billing
 * product's localized price and the state product's store metadata. BuyButtonPressed opens the
 * panel's purchase dialog, then calls Purchase on the state product; both callbacks close that
 * dialog.
 */
using UnityEngine;
using TMPro;
using VoxelBusters.NativePlugins;
using System.Collections.Generic;

public class ShopHeliumEntry : MonoBehaviour {
    [System.Serializable]
    public class ImageLink {
        public GameObject image;
        public HeliumEntryType type;
    } 

    public TextMeshProUGUI ammount;
    public TextMeshProUGUI discount;
    public TextMeshProUGUI price;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;

    public List<ImageLink> images = new List<ImageLink>();

    private HeliumEntryData myData;
    private BillingProduct billingProduct;
    private StateProduct stateProduct;
    private ShopPanel parent;
    private string amountFormat = "{0}";

    public void Init(HeliumEntryData data, StateProduct inStateProduct, BillingProduct product, ShopPanel inParent) {
        myData = data;
        stateProduct = inStateProduct;
        parent = inParent;

        foreach (ImageLink i in images) {
            // Every linked image is set on each call, so only the images whose type matches stay
            // visible.
            i.image.SetActive(data.type == i.type ? true : false);
        }

        billingProduct = product;

        ammount.text = string.Format(amountFormat, data.ammount);
        discount.text = data.discount;
        price.text = billingProduct.LocalizedPrice;
        title.text = stateProduct.metadata.store_title;
        description.text = stateProduct.metadata.store_description;
    }

    public void BuyButtonPressed() {
        Debug.Log("Buy pressed");

        parent.OpenPurchaseDialog();
        stateProduct.Purchase(
            () => {
                parent.ClosePurchaseDialog();
                // On success the premium widget gets true and the product's quantity; on failure
                // it gets false and zero.
                parent.OpenPremiumWidget(true, stateProduct.quantity);
            }, 
            () => {
                parent.ClosePurchaseDialog();
                parent.OpenPremiumWidget(false, 0);
            }, 1, null);
    }

}
