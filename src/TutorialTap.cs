/*
 * Shows a tutorial prompt that removes itself. In a replay its parent is destroyed at once.
 * Otherwise the first collider of any tag to enter the trigger plays a click and fades both
 * sprites over one second, after which the parent is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class TutorialTap : MonoBehaviour {

	public SpriteRenderer tapRenderer;

	private SpriteRenderer myRenderer;

    bool fadedAF = false;
	// Use this for initialization
	void Start () {
		myRenderer = GetComponent<SpriteRenderer>();
        if (LevelLifecycleManager.IsReplay())
        {
            Destroy(transform.parent.gameObject);
        }
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!fadedAF)
        {
            SoundManager.Play(SoundEventType.Click);
            StartCoroutine(FadeOut());
            fadedAF = true;
        }
    }

    IEnumerator FadeOut()
    {
        // This fade is not awaited; only the own renderer's fade gates the destroy, and if that
        // renderer is missing the parent is left in place.
        tapRenderer.material.DOFade(0f, 1f);
        if (myRenderer == null || myRenderer.material == null)
        {
            yield break;
        }
        yield return myRenderer.material.DOFade(0f, 1f).WaitForCompletion();
        Destroy(transform.parent.gameObject);
    }
}
