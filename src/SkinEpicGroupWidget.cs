/*
 * Draws a skin group as three regular entries plus one big entry. Products 0 to 2 become
 * ShopSkinEntry items, and product 3 becomes the big entry, with products 0 to 2 passed to it as
 * prerequisites. The list arrives through the inherited SetProductList, which stores it and calls
 * this DrawProducts.
 */
using UnityEngine;

public class SkinEpicGroupWidget : SkinGroupWidget
{
    [Space]
    public GameObject bigHolder;
    public GameObject bigMaster;

    private void Start() {
    }

    protected override void DrawProducts() {
        if (products.Count > 0) {
            groupTitle.text = products[0].hard.skin.metadata.group.name;
        }

        // Reads products 0 to 2; a list shorter than three draws only the entries it has.
        for (int index = 0; index < 3 && index < products.Count; index++) {
            GameObject entryObj = Instantiate(entryMaster, content.transform);
            entryObj.GetComponent<ShopSkinEntry>().Init(products[index], true);
        }

        // With fewer than four products the big slot stays empty and an error is logged; products
        // after the fourth are never drawn.
        if (products.Count >= 4) {
            GameObject bigObj = Instantiate(bigMaster, bigHolder.transform);
            bigObj.GetComponent<ShopSkinEntryBig>().SetPrerequisites(products[0], products[1], products[2]);
            bigObj.GetComponent<ShopSkinEntryBig>().Init(products[3], true);
        } else {
            Debug.LogError("Missing skin for BIG entry");
        }
    }

    /// <summary>
    /// Fills the layout with placeholder entries and a fixed title, without any product data.
    /// </summary>
    private void DebugStart() {
        for (int index = 0; index < 3; index++) {
            GameObject entryObj = Instantiate(entryMaster, content.transform);
        }

        groupTitle.text = "SQUATRONIC BIG";
        GameObject bigObj = Instantiate(bigMaster, bigHolder.transform);
    }
}
