/*
 * UI panel whose focus-gain override does nothing, skipping the base handling.
 */
using UnityEngine;
using DG.Tweening;

public class LoadingPanel : UIPanelBase
{
    public override void OnGainFocus()
    {
    }
}
