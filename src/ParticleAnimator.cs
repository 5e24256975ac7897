/*
 * Steps the particle system by hand each frame by the real time elapsed since the last frame, so
 * particles keep moving when Time.timeScale is zero.
 */
using UnityEngine;

public class ParticleAnimator : MonoBehaviour
{
    double lastTime = 0;
    ParticleSystem particle;
	
    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

	void Start ()
    {
        lastTime = Time.realtimeSinceStartup;
	}
	
	void Update ()
    {
        float t = Time.realtimeSinceStartup - (float)lastTime;
        particle.Simulate(t, true, false);

        lastTime = Time.realtimeSinceStartup;
	}
}
