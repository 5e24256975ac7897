/*
 * Shows a translated string on a legacy Text or TextMeshPro component on the same GameObject, and
 * refreshes it when the key, the caps flag or the language changes. Start caches the components,
 * and every refresh goes through OnLanguageChange, which looks the key up with Language.T and
 * writes the result to each cached component. While enabled, the object is subscribed to
 * Language's after-change event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TranslationText : MonoBehaviour, ITranslationText
{
    public bool allCaps = false;
    private Text myText;
    private TextMeshProUGUI myTMPUIText;
    private TextMeshPro myTMPText;
    public string translationKey = "key";
    public bool useTextMeshPro = true;

    void Start()
    {
        if (useTextMeshPro)
        {
            // Both TextMeshPro variants are looked up; the one present on the object is cached and
            // the missing one stays null.
            myTMPUIText = GetComponent<TextMeshProUGUI>();
            myTMPText = GetComponent<TextMeshPro>();
        }
        else
        {
            myText = GetComponent<Text>();
        }
        OnLanguageChange();
    }

    public string GetTranslationKey()
    {
        return translationKey;
    }

    public void SetTranslationKey(string inKey)
    {
        translationKey = inKey;
        OnLanguageChange();
    }

    public bool GetIsAllCaps()
    {
        return allCaps;
    }

    public void SetIsAllCaps(bool inAllCaps)
    {
        allCaps = inAllCaps;
        OnLanguageChange();
    }

    /// <summary>
    /// Required by ITranslationText, but the arguments have no effect on this component.
    /// </summary>
    public void SetFormatArguments(List<string> inFormatArguments)
    {
    }

    /// <summary>
    /// A component that was not found stays null and is skipped, so until Start has cached the
    /// components this writes nothing.
    /// </summary>
    void OnLanguageChange()
    {
        if (myText != null)
        {
            string tempT = Language.T(translationKey);
            // ToUpper uses the current culture's casing rules, so "menu" becomes "MENU".
            if (allCaps) tempT = tempT.ToUpper();
            myText.text = tempT;
        }

        if (myTMPUIText != null)
        {
            string tempT = Language.T(translationKey);
            if (allCaps) tempT = tempT.ToUpper();
            myTMPUIText.text = tempT; ;
        }

        if (myTMPText != null)
        {
            string tempT = Language.T(translationKey);
            if (allCaps) tempT = tempT.ToUpper();
            myTMPText.text = tempT;
        }
    }

    // Because OnLanguageChange was being called after the Awake/Start in Unity,
    // this handly little section of code has been added in to fix it
    void OnEnable()
    {
        Language.AddLanguageAfterChangeListener(OnLanguageChange);
        // On the first enable this runs before Start, when nothing is cached yet, so it has no
        // effect; on later re-enables it applies any language change missed while the object was
        // disabled.
        OnLanguageChange();
    }

    void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so a disabled or destroyed object receives no
        // language callbacks.
        Language.RemoveLanguageAfterChangeListener(OnLanguageChange);
    }

    public MonoBehaviour GetBehaviour()
    {
        return this;
    }
}
