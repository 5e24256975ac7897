/*
 * Destroys its game object timeToDestroy seconds after Start. It counts scaled game time, or with
 * ignoreTimescale real time, which keeps running while Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections;

public class TimedDestroy : MonoBehaviour
{
    public bool ignoreTimescale = false;
    public float timeToDestroy = 1.0f;

    void Start()
    {
        StartCoroutine(Destroy());
    }

    IEnumerator Destroy()
    {
        if (!ignoreTimescale)
        {
            yield return new WaitForSeconds(timeToDestroy);
        }
        else
        {
            yield return new WaitForSecondsRealtime(timeToDestroy);
        }

        Object.Destroy(transform.gameObject);
    }
}
