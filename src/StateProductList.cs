/*
 * Keeps the product catalogue, and passes its in-app purchasable subset to the billing manager
 * each time the catalogue is set. It also groups skin products by skin, so each skin gets one
 * entry with a product slot per currency.
 */
using System.Collections.Generic;
using System.Linq;


public class StateProductList
{
    public List<StateProduct> products;
    public void Init()
    {
        products = new List<StateProduct>();
        if (AppStateManager.DEBUG_MODE)
            DebugInit();
    }

    void DebugInit()
    {
    }

    /// <summary>
    /// The list is stored by reference and the billing list is rebuilt from it at once, so billing
    /// follows each call.
    /// </summary>
    public void SetProducts(List<StateProduct> inProducts)
    {
        products = inProducts;
        SingletonBase<BillingManager>.Instance.SetProductList(GetInAppPurchaseProducts());
    }

    public List<StateProduct> GetProductListByType(StateProductType type)
    {
        return products.FindAll(p => p.productType == type);
    }
    
    public List<StateProduct> GetInAppPurchaseProducts()
    {
        return products.FindAll(p => p.inAppPurchasable == true);
    }
    
    /// <summary>
    /// Groups skin products by pr.skin.id. Example: skin 7 sold for Soft and Hard yields one group
    /// with soft and hard set and arenaTicket null. A later product with the same skin and currency
    /// replaces the earlier one in its slot. A product in any other currency neither fills a slot
    /// nor creates a group.
    /// </summary>
    public List<StateProductSkinGroup> GetProductSkinGroup()
    {
        List<StateProductSkinGroup> productSkinGroupList = new List<StateProductSkinGroup>();
        List<StateProduct> skinProducts = GetProductListByType(StateProductType.Skin);
        foreach (StateProduct pr in skinProducts)
        {
            StateProductSkinGroup group = productSkinGroupList.FirstOrDefault(p => p.skinId == pr.skin.id);
            if (group != null)
            {
                switch (pr.currency)
                {
                    case StateCurrencyType.Soft:
                        group.soft = pr;
                        break;

                    case StateCurrencyType.Hard:
                        group.hard = pr;
                        break;
                    case StateCurrencyType.ArenaTicket:
                        group.arenaTicket = pr;
                        break;

                }
            }
            else
            {
                switch (pr.currency)
                {
                    case StateCurrencyType.Soft:
                        productSkinGroupList.Add(new StateProductSkinGroup(pr.skin.id, pr, null, null));
                        break;

                    case StateCurrencyType.Hard:
                        productSkinGroupList.Add(new StateProductSkinGroup(pr.skin.id, null, pr, null));
                        break;
                    
                    case StateCurrencyType.ArenaTicket:
                        productSkinGroupList.Add(new StateProductSkinGroup(pr.skin.id, null, null, pr));
                        break;

                }
            }                    
        }
        return productSkinGroupList;                
    }
}
