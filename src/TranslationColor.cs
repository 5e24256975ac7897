/*
 * Sets the ColorSwitcher color for the current language, using the first entry in colors whose
 * languageString matches, or defaultColor if none match. The color is applied on Awake and on
 * OnEnable, and again on each language change while the component is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TranslationColor : MonoBehaviour {

	[Serializable]
	public class ColorLanguageHolder {
		public RabbitColors color;
		public string languageString = "EN";
	}
	ColorSwitcher myColorSwitcher;

	public RabbitColors defaultColor = RabbitColors.White;
	public List<ColorLanguageHolder> colors = new List<ColorLanguageHolder>();

	void Awake () {
		// Awake runs before OnEnable, so the switcher is found before the listener is added.
		myColorSwitcher = GetComponent<ColorSwitcher>();
		OnLanguageChange();
	}

	void OnLanguageChange () {
		foreach (var item in colors) {
			if (item.languageString == Language.GetCurrentLanguage()) {
				myColorSwitcher.SetColor(item.color);
				return; // set color and return
			}
		}
		myColorSwitcher.SetColor(defaultColor); // failsafe
	}

	void OnEnable () {
		Language.AddLanguageAfterChangeListener(OnLanguageChange);
		OnLanguageChange(); // if we were disabled we might have missed an update
	}

	void OnDisable () {
		Language.RemoveLanguageAfterChangeListener(OnLanguageChange);
	}

}
