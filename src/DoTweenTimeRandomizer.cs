/*
 * Multiplies the DOTweenAnimation duration once in Awake by a random factor between min and max;
 * for example, 0.4 s × 1.05 gives 0.42 s.
 */
using DG.Tweening;
using UnityEngine;

public class DoTweenTimeRandomizer : MonoBehaviour
{
    public float min = 0.9f;
    public float max = 1.1f;
    
    private void Awake()
    {
        var anim = GetComponent<DOTweenAnimation>();
        if (anim != null)
        {
            anim.duration *= Random.Range(min, max);
        }
    }
}
