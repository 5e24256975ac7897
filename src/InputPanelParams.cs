/*
 * Holds one selected skin name and has no logic.
 */
using UnityEngine;

public class InputPanelParams {
    public string selectedSkinName;
}
