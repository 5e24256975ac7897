/*
 * Use hands MusicManager a fade of the music to the set volume and pitch over their durations;
 * UnUse does nothing and returns false.
 */
using UnityEngine;

public class UsableMusicVolume : MonoBehaviour, IUsable
{
    public float volume;
    public float fadeDuration = 2;
	public float pitch = 1f;
	public float pitchTweenDuration = 2f;

    public bool Use(GameObject caller)
    {
		SoundFadeDescriptor descriptor = new SoundFadeDescriptor(volume, fadeDuration, pitch, pitchTweenDuration);
		MusicManager.FadeOutMusic(descriptor);

        return true;
    }

    public bool UnUse(GameObject caller)
    {
        return false;
    }
}
