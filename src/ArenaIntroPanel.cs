/*
 * Reuses IntroPanel's behaviour unchanged, adding no members.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;

public class ArenaIntroPanel : IntroPanel
{
}
