/*
 * A serializable list of panels, each with a route id and a name, grouped under one UI tag.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UIholderEntry
{
    public GameObject panel;
    public string routeId;
    public string panelName;
}

public class UIHolder : MonoBehaviour
{
    public UIPanelTags uiTag;
    public List<UIholderEntry> panels;
}
