/*
 * Swaps this object's translation key when the arena main panel reports a tab change, using
 * inspector-set pairs of tab and key. It listens only while enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TranslationTextSwitchArenaMainPanel : MonoBehaviour {

    public List<ArenaMainEventTranslationText> eventList;
    public TranslationText myText;
    void Start() {
        myText = GetComponent<TranslationText>();
    }


    void OnEnable() {
        // Fetched here too because OnEnable runs before Start, so the handler has the component
        // from the first enable.
        myText = GetComponent<TranslationText>();
        ArenaMainPanel.AddArenaMainistener(ArenaMainEvent);
    }

    void OnDisable() {
        ArenaMainPanel.RemoveArenaMainListener(ArenaMainEvent);
    }

    void ArenaMainEvent(object sender, ArenaMainEvent e) {

        if (eventList != null) {
            foreach (ArenaMainEventTranslationText eventTranslationText in eventList) {

                // If several entries share a tab, each match is applied in turn, so the last one
                // wins.
                if (e.newTab == eventTranslationText.tabType) {

                    myText.SetTranslationKey(eventTranslationText.translationKey);
                }
            }
        }
    }
}
