/*
 * Like the plain translation component, but it treats the translated string as a composite format
 * string and fills its placeholders from a list of arguments before any uppercasing. Start caches
 * only one target, a TextMeshProUGUI or a legacy Text, chosen by useTextMeshPro. Changing the key,
 * the caps flag or the arguments renders the text again at once, and the object listens for
 * Language's after-change event while enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TranslationTextFormat : MonoBehaviour, ITranslationText
{
    public bool allCaps = false;
    private Text myText;
    private TextMeshProUGUI myTMPText;
    public string translationKey = "key";
    public bool useTextMeshPro = false;

    /// <summary>
    /// This list must be non-null once a component is cached, because rendering calls ToArray on
    /// it, and it must supply every placeholder index the translation uses.
    /// </summary>
    public List<string> formatArguments = null;

    void Start()
    {
        if (useTextMeshPro)
        {
            myTMPText = GetComponent<TextMeshProUGUI>();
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

    public void SetFormatArguments(List<string> inFormatArguments)
    {
        formatArguments = inFormatArguments;
        OnLanguageChange();
    }

    void OnLanguageChange()
    {
        if (myText != null)
        {
            string tempT = Language.T(translationKey);
            // For example, the translation "{0} of {1}" with the arguments ["3","5"] gives "3 of
            // 5"; a placeholder index beyond the end of the list makes string.Format throw a
            // FormatException.
            tempT = string.Format(tempT, formatArguments.ToArray());
            // Uppercasing runs after formatting, so the inserted arguments are capitalized too.
            if (allCaps) tempT = tempT.ToUpper();
            myText.text = tempT;
        }

        if (myTMPText != null)
        {
            string tempT = Language.T(translationKey);
            tempT = string.Format(tempT, formatArguments.ToArray());
            if (allCaps) tempT = tempT.ToUpper();
            myTMPText.text = tempT;
        }
    }

    // Because OnLanguageChange was being called after the Awake/Start in Unity,
    // this handly little section of code has been added in to fix it
    void OnEnable()
    {
        Language.AddLanguageAfterChangeListener(OnLanguageChange);
        // On the first enable this runs before Start, when nothing is cached yet, so it writes
        // nothing; after that it catches up on language changes made while the object was
        // disabled.
        OnLanguageChange();
    }

    void OnDisable()
    {
        Language.RemoveLanguageAfterChangeListener(OnLanguageChange);
    }

    public MonoBehaviour GetBehaviour()
    {
        return this;
    }
}
