/*
 * Hides a Spine UI character at start. Play reveals it over several frames: the SkeletonGraphic is
 * made fully transparent and reinitialised, its holder is activated a frame later, and its old
 * colour is restored a frame after that.
 */
using System.Collections;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;
using UnityEngine.UI;

public class SpineControllerChatWidget : MonoBehaviour
{
   public GameObject spineHolder;

	void Start()
	{
		Hide();
	}

	public void Play()
	{
		StartCoroutine(_PlayWithDelay());
	}

	IEnumerator _PlayWithDelay()
	{
		// The true argument finds the SkeletonGraphic even while spineHolder is inactive, as it is
		// after Hide.
		SkeletonGraphic mySkeletonGraphic = spineHolder.GetComponentInChildren<SkeletonGraphic>(true);
        Color oldC = mySkeletonGraphic.color;
		mySkeletonGraphic.color = new Color(0, 0,0, 0);
		mySkeletonGraphic.Initialize(true);
		mySkeletonGraphic.color = new Color(0,0,0, 0);
		 yield return null;
		spineHolder.SetActive(true);
		yield return null;
		mySkeletonGraphic.color = oldC;
		yield break;

	}

	public void Hide()
	{
		spineHolder.SetActive(false);
	}
}
