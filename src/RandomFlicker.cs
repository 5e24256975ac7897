/*
 * Makes a sprite flicker forever. It waits a random time within waitRange, fades alpha down to
 * endFadeValue, fades back to startFadeValue, and then schedules the next flicker. Init resets the
 * alpha and restarts the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RandomFlicker : MonoBehaviour
{
    SpriteRenderer spriteRenderer;
    Coroutine flickerRoutine;

    public float startFadeValue = 0.8f;
    public float endFadeValue = 0.4f;
    public float fadeDuration = 0.1f;
    public Vector2 waitRange = new Vector2(1 ,4);

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, startFadeValue);

        // OnEnable runs before Start, so Init runs twice on first activation; stopping the earlier
        // coroutine keeps only one loop alive.
        if (flickerRoutine != null)
        {
            StopCoroutine(flickerRoutine);
        }
        PrepareFlicker();
    }

    void PrepareFlicker()
    {
        flickerRoutine = StartCoroutine(Flicker(UnityEngine.Random.Range(waitRange.x, waitRange.y)));
    }

    IEnumerator Flicker(float wait)
    {
        yield return new WaitForSeconds(wait);
        // Each half takes fadeDuration / 2, so the default 0.1 gives a 0.05 s dip and a 0.05 s
        // return.
        yield return spriteRenderer.DOFade(endFadeValue, fadeDuration / 2).WaitForCompletion();
        yield return spriteRenderer.DOFade(startFadeValue, fadeDuration / 2).WaitForCompletion();
        PrepareFlicker();
    }
    
}
