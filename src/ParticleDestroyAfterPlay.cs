/*
 * Destroys its own game object on the first frame its particle system is no longer playing.
 */
using UnityEngine;

public class ParticleDestroyAfterPlay : MonoBehaviour {
    ParticleSystem myParticles;

    void Start()
    {
        myParticles = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (!myParticles.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
