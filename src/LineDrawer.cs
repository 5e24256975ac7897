/*
 * Predicts and draws the arc a rigidbody will fly, cut at the first obstacle, and fades the line
 * in and out. DrawLineTap integrates the path in fixed ticks and thins the samples. It
 * circle-casts each remaining segment, trims the samples at the hit and writes them to the
 * LineRenderer. Fades tween the gradient's two alpha keys with DOTween through a coroutine. DoFade
 * cancels any running fade first, and the start gradient is restored when each fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LineDrawer : MonoBehaviour {

    /// <summary>
    /// -1 means no fade-in is pending. Set on fade-in and reset by DoFadeout, so the line fades in
    /// once per show.
    /// </summary>
    private float fadeinStartTime = -1;
    public float fadeinDuration = 0.2f;
    public Ease fadeinEase = Ease.InCirc;

    [Space]
    public Ease fadeoutEase = Ease.InCirc;

    LineRenderer lineRenderer;
    Gradient startGradient;

    [Space]
    public bool hasFadein;

    [Space]
    public LayerMask layerMask;

    [Space]
    public float maxStayTime = 2.0f;

    bool inAnyFade = false;

    Coroutine fadeCoroutine;

    /// <summary>
    /// Start appends the object's name, so DOTween.Kill stops only this drawer's tweens.
    /// </summary>
    string tweenID = "_DoFade";

    void Start () {
        tweenID += name;
        var lr = GetComponentsInChildren<LineRenderer>();
        if (lr.Length>0) {
            lineRenderer = lr[0];
            // Saved once and restored after every fade. The fade code reads alpha keys 0 and 1.
            startGradient = lineRenderer.colorGradient;
            lineRenderer.positionCount = 0;
        }
    }

    public void DrawLineTap (Vector2 futureVelocity, Rigidbody2D rBody, Vector3 force, float timeToPeak, float inverseTimeToJumpPoint, float radius, bool fadeOut = false) {
        transform.parent = rBody.transform;
        transform.localPosition = Vector3.zero;

        // Simulates 0.01 s ticks for 3.5*timeToPeak seconds from the body plus Player.playerHop.y.
        // Horizontal speed stays constant, and vertical speed gains gravity each tick.
        float tick = 1 / 100f;

        int interval = 2;
        int currentInterval = interval;
        float currentPositionX = rBody.position.x;
        float currentPositionY = rBody.position.y + Player.playerHop.y;
        float currentVelocityY = force.y + futureVelocity.y;
        List<Vector3> allPositions = new List<Vector3>();

        Vector3 currentPosition;
        for (float t = 0; t < 3.5f * timeToPeak; t += tick) {
            currentPositionX += (force.x + futureVelocity.x) * tick;

            currentVelocityY += Physics2D.gravity.y * tick;

            currentPositionY += currentVelocityY * tick;
            currentPosition = new Vector3(currentPositionX, currentPositionY);
            // The counter is tested before it is decremented, so the first sample comes on the
            // third tick and then every second tick. timeToPeak 0.5 gives about 87 samples.
            if (currentInterval == 0) {
                allPositions.Add(currentPosition);
                currentInterval = interval;
            }
            currentInterval--;
        }

        // Keeps only points at least 0.3 from the last kept one. It also drops a point whose next
        // segment is nearly parallel to the previous one (cross under 0.05) but reverses direction
        // (angle over 90).
        List<Vector3> reducedPositions = new List<Vector3>();
        Vector3 previousUsedPos = allPositions[0];
        reducedPositions.Add(previousUsedPos);
        for (int i = 1; i < allPositions.Count; ++i) {
            var currentPointPosition = allPositions[i];
            var distanceFromLast = (currentPointPosition - previousUsedPos).magnitude;
            if (distanceFromLast < 0.3f)
                continue;
            if (i < allPositions.Count - 1) {
                var nextPointPosition = allPositions[i + 1];

                if (Vector3.Cross(currentPointPosition - previousUsedPos, nextPointPosition - currentPointPosition).magnitude < 0.05f &&
                    Vector3.Angle(currentPointPosition - previousUsedPos, nextPointPosition - currentPointPosition) > 90f) {
                    continue;
                }
            }
            reducedPositions.Add(currentPointPosition);
            previousUsedPos = currentPointPosition;
        }

        // The final sample is always kept as the cast's end.
        if (reducedPositions [reducedPositions.Count - 1] != allPositions [allPositions.Count - 1]) {
            reducedPositions.Add(allPositions[allPositions.Count - 1]);
        }

        // The one-slot buffer means only the first hit of each segment counts.
        RaycastHit2D [] rc2D = new RaycastHit2D[1];
        bool hitSomething = false;
        Vector2 hitPoint = Vector2.zero;
        Vector2 lastHitPos = Vector2.zero;

        for (int i = 0; i < reducedPositions.Count - 1; ++i) {
            Vector3 pointA = reducedPositions [i];
            Vector3 pointB = reducedPositions [i + 1];
            var dir = pointB - pointA;

            int noOfHits = Physics2D.CircleCastNonAlloc(pointA, radius, dir, rc2D, dir.magnitude, layerMask);
            if (noOfHits > 0) { //Something's hit
                // Hits on KILL objects never stop the line.
                if (rc2D [0].collider.CompareTag(TAGS.KILL)) {
                    continue;
                }
                // A PassableCollider is passed through when hit below pointB.y+radius or on a face
                // not pointing up, so it only blocks a landing from above.
                if (rc2D [0].point.y < pointB.y + radius || rc2D [0].normal.y <= 0) {
                    if (rc2D[0].collider.GetComponent<PassableCollider>() != null) {
                        continue;
                    }
                }
                hitPoint = rc2D [0].point;
                lastHitPos = pointA;
                hitSomething = true;
                break;
            }
        }

        if (hitSomething) {
            var lastRaycastLeastDist = float.PositiveInfinity;
            float tempLateDist;
            int indexVisited = -1;
            // lastHitPos is one of the samples, so exact equality finds it. The walk goes forward
            // while the distance to the hit shrinks and cuts from the first sample that is
            // farther. For distances 1.2, 0.6, 0.3 and 0.5, the cut starts at 0.5.
            for (int i = allPositions.FindIndex(p => p == (Vector3)lastHitPos); i < allPositions.Count; ++i) {
                tempLateDist = (hitPoint - (Vector2)allPositions [i]).magnitude;
                if (tempLateDist < lastRaycastLeastDist) {
                    lastRaycastLeastDist = tempLateDist;
                } else {
                    indexVisited = i;
                    break;
                }
            }
            if (indexVisited != -1) {
                allPositions.RemoveRange(indexVisited, allPositions.Count - indexVisited);
            }
        }

        // The drawer is detached and placed at the origin before the points are written.
        transform.parent = null;
        transform.position = Vector3.zero;

        lineRenderer.positionCount = allPositions.Count;
        lineRenderer.SetPositions(allPositions.ToArray());
        if (fadeOut) {
            // Fade duration is 2*timeToPeak capped at maxStayTime. timeToPeak 0.5 gives 1 s, and
            // 1.5 gives the 2 s cap.
            DoFadeout(Mathf.Min(2 * timeToPeak, maxStayTime));
        } else if (hasFadein && fadeinStartTime == -1) {
            fadeinStartTime = Time.time;
            SetAlpha(0);
            DoFade(fadeinDuration, 1, fadeinEase);
        }
    }

    /// <summary>
    /// With fade-in on, clearing fadeinStartTime lets the next draw fade in again. Without it,
    /// ResetAlpha writes a copy of the start gradient right after the fade starts.
    /// </summary>
    public void DoFadeout (float duration = 0.2f) {
        DoFade(duration, 0,fadeoutEase);
        if (hasFadein) {
            fadeinStartTime = -1f;
        } else {
            ResetAlpha();
        }
    }

    void DoFade (float duration, float targetAlpha, Ease ease) {
        // Stops the previous coroutine and its tweens, so two fades never drive the keys at once.
        if (inAnyFade) {
            StopCoroutine(fadeCoroutine);
            DOTween.Kill(tweenID);
            inAnyFade = false;
        }
        inAnyFade = true;
        fadeCoroutine = StartCoroutine(_DoFade(duration, targetAlpha, ease));
    }

    IEnumerator _DoFade (float duration, float targetAlpha, Ease ease) {
        transform.SetParent(null);

        float[] targetAlphas = new float[2];
        if (targetAlpha == 0) {
            targetAlphas[0] = targetAlphas[1] = 0;
        } else {
            targetAlphas[0] = startGradient.alphaKeys[0].alpha;
            targetAlphas[1] = startGradient.alphaKeys[1].alpha;
        }

        // Each key tweens to targetAlpha times its starting alpha. With start alphas 1 and 0.5, a
        // fade-in targets 1 and 0.5, and a fade-out targets 0 for both.
        DOTween.To(() => lineRenderer.colorGradient.alphaKeys[0].alpha, x => SetAlphaForKey(x, 0), targetAlpha * startGradient.alphaKeys[0].alpha, duration).SetEase(ease).SetId(tweenID);

        yield return DOTween.To(() => lineRenderer.colorGradient.alphaKeys[1].alpha, x => SetAlphaForKey(x, 1), targetAlpha * startGradient.alphaKeys[1].alpha, duration).SetEase(ease).SetId(tweenID).WaitForCompletion();
        // After a fade-out completes the line is cleared; after any fade the original gradient
        // is restored.
        if (targetAlpha == 0) {
            lineRenderer.positionCount = 0;
        }

        lineRenderer.colorGradient = startGradient;

        inAnyFade = false;
    }

    void ResetAlpha () {
        var gradient = new Gradient();
        gradient.SetKeys(startGradient.colorKeys, startGradient.alphaKeys);
        lineRenderer.colorGradient = gradient;
    }

    /// <summary>
    /// Builds a new gradient that keeps the other key's current alpha. Keys sit at times 0 and 1,
    /// and the colours come from startGradient.
    /// </summary>
    void SetAlphaForKey (float x, int key) {
        var gradient = new Gradient();
        var keys = new GradientAlphaKey[2];
        keys[0].alpha = lineRenderer.colorGradient.alphaKeys[0].alpha;
        keys[1].alpha = lineRenderer.colorGradient.alphaKeys[1].alpha;
        keys[key].alpha = x;
        keys[0].time = 0f;
        keys[1].time = 1f;
        gradient.SetKeys(startGradient.colorKeys, keys);
        lineRenderer.colorGradient = gradient;
    }
    /// <summary>
    /// Sets both keys to the same alpha, as used to start a fade-in from 0.
    /// </summary>
    void SetAlpha (float x) {
        var gradient = new Gradient();
        var keys = new GradientAlphaKey[2];
        keys[0].alpha = x;
        keys[1].alpha = x;
        keys[0].time = 0f;
        keys[1].time = 1f;
        gradient.SetKeys(startGradient.colorKeys, keys);
        lineRenderer.colorGradient = gradient;
    }
}
