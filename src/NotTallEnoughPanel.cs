/*
 * Declares a panel with no members of its own, relying on UIPanelBase.
 */
using UnityEngine;

public class NotTallEnoughPanel : UIPanelBase {}
