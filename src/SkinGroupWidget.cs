/*
 * Shows one shop skin group. SetProductList stores the list and draws it: the title comes from the
 * first product's group name, and one entry cloned from entryMaster is added under content per
 * product. Subclasses override DrawProducts to change the layout.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SkinGroupWidget : MonoBehaviour
{
	public TextMeshProUGUI groupTitle;
	public GameObject content;
	public GameObject entryMaster;

	protected List<StateProductSkinGroup> products;

	private void Start() {
	}

	public void SetProductList(List<StateProductSkinGroup> inProducts)
	{
		products = inProducts;
		// Entries are only added, never removed, so a second call appends another set under
		// content; a null list throws when Count is read.
		DrawProducts();
	}

	protected virtual void DrawProducts()
	{

        // An empty list leaves the title text as it was.
        if (products.Count > 0) {
            groupTitle.text = products[0].hard.skin.metadata.group.name;
        }

		for (int i = 0; i < products.Count; i++) {
			GameObject entryObj = Instantiate(entryMaster, content.transform);
			entryObj.GetComponent<ShopSkinEntry>().Init(products[i], true);
		}

	}

	// This method is to preview myself how it will look
	void DebugStart()
	{
		for (int index = 0; index < 5; index++) {
			GameObject entryObj = Instantiate(entryMaster, content.transform);
		}

		groupTitle.text = "SQUATRONIC";
	}
}
