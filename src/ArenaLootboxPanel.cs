/*
 * Shows a lootbox's name, skin, item count and the chance of each reward kind for the box type
 * passed in ArenaLootboxParams. PreShow stores the params and calls CalculateEntryPercents, which
 * resolves name and skin through ArenaMainPanel helpers and reads counts and chances from the
 * first matching entry in AppStateManager's boxChances.
 */
using TMPro;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ArenaLootboxParams
{
    public StateBoxType boxType;
}

public class ArenaLootboxPanel : UIPanelBase
{
    public GameObject heliumEntry;
    public GameObject skinEntry;
    public GameObject ticketsEntry;
    public GameObject goldEntry;
    [Space]
    public TextMeshProUGUI heliumPercText;
    public TextMeshProUGUI skinPercText;
    public TextMeshProUGUI ticketsPercText;
    public TextMeshProUGUI goldPercText;
    [Space]
    public TextMeshProUGUI boxName;
    public TextMeshProUGUI itemCount;
    public SpineSkinController rewardedBox;
    private float heliumPerc;
    private float skinPerc;
    private float ticketsPerc;
    private float goldPerc;
    private ArenaLootboxParams myParams;
    public string itemCountSuffix = " items inside";
    private string chanceFormat = "{0:0}%"; 

	public override IEnumerator PreShow(RouteParams returnValue, object param = null)
	{
		base.PreShowStaticStuff();

        if (param is ArenaLootboxParams)
        {
            myParams = (ArenaLootboxParams)param;
        }
        else
        {
            // PreShow requires an ArenaLootboxParams: any other param leaves myParams null, which
            // CalculateEntryPercents then dereferences.
            myParams = null;
        }

        CalculateEntryPercents();

		yield break;
	}

    private void CalculateEntryPercents()
    {
        boxName.text = ArenaMainPanel.GetLootboxName(myParams.boxType);
        rewardedBox.SetSkin(ArenaMainPanel.GetLootboxSkinId(myParams.boxType));

        var answer = SingletonBase<AppStateManager>.Instance
            .boxChances.FirstOrDefault(bc => bc.boxType == myParams.boxType);
        // With no matching entry, the count and chance texts keep whatever they showed before.
        if (answer != null)
        {
            itemCount.text = answer.itemCount.ToString() + itemCountSuffix;
        }
        if (answer != null)
        {
            // Chances are multiplied by 100 and shown without decimals, so 0.254 shows as "25%".
            heliumPercText.text = string.Format(chanceFormat, answer.heliumChance * 100);
            goldPercText.text = string.Format(chanceFormat, answer.goldChance * 100);
            skinPercText.text = string.Format(chanceFormat, answer.shardChance * 100);
            ticketsPercText.text = string.Format(chanceFormat, answer.ticketChance * 100);
        }

    }
}
