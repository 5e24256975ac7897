/*
 * Reuses ReplayPanel's behaviour unchanged; this class declares no members of its own.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ArenaReplayPanel : ReplayPanel
{
    
}
