/*
 * Serializable pair that links an arena main panel tab type to a translation key string.
 */
using UnityEngine;

[System.Serializable]
public class ArenaMainEventTranslationText
{
    public ArenaMainPanelTabType tabType;
    public string translationKey;
}
