/*
 * Hides a Spine UI character at start; Play activates its holder and reinitialises the
 * SkeletonGraphic under it, and Hide deactivates the holder again.
 */
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;
using UnityEngine.UI;

public class SpineControllerWidget : MonoBehaviour
{
   public GameObject spineHolder;

	void Start()
	{
		Hide();
	}

   public void Play() {
      spineHolder.SetActive(true);
	  // The holder is activated first because GetComponentInChildren without includeInactive skips
	  // inactive objects.
	  SkeletonGraphic mySkeletonGraphic = spineHolder.GetComponentInChildren<SkeletonGraphic>();
	  mySkeletonGraphic.Initialize(true);
   }

	public void Hide()
	{
		spineHolder.SetActive(false);
	}
}
