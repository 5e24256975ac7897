/*
 * Flickers a light's intensity. After a random wait within waitRange it tweens down to
 * endInsensityValue and back to startIntensityValue, each half lasting fadeDuration / 2, then
 * starts the next wait. OnDisable stops the loop and clears its handle. Init starts a loop only
 * when none is running, so the Start call that follows OnEnable adds nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RandomFlickerLights : MonoBehaviour
{
    Light pointLight;
    Coroutine flickerRoutine;

    public float startIntensityValue = 0.8f;
    public float endInsensityValue = 0.4f;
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

    void OnDisable()
    {
        if (flickerRoutine != null) StopCoroutine(flickerRoutine);
        flickerRoutine = null;
    }

    void Init()
    {
        pointLight = GetComponent<Light>();
        // flickerRoutine is cleared on disable, since disabling the object stops the coroutine,
        // so re-enabling starts the loop again.
        if (flickerRoutine == null)
        {
            PrepareFlicker();
        }
    }

    void PrepareFlicker()
    {
        // Float Random.Range includes both ends, so the default (1, 4) waits 1 to 4 s of scaled
        // time.
        flickerRoutine = StartCoroutine(Flicker(UnityEngine.Random.Range(waitRange.x, waitRange.y)));
    }

    IEnumerator Flicker(float wait)
    {
        yield return new WaitForSeconds(wait);
        yield return pointLight.DOIntensity(endInsensityValue, fadeDuration / 2).WaitForCompletion();
        yield return pointLight.DOIntensity(startIntensityValue, fadeDuration / 2).WaitForCompletion();
        PrepareFlicker();
    }
    
}
