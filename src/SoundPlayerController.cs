/*
 * Forwards play and stop requests to the assigned SoundPlayer, which must be set before either is
 * called.
 */
using UnityEngine;

public class SoundPlayerController : MonoBehaviour
{
    public SoundPlayer soundPlayer;

    public void PlaySoundPlayerController()
    {
        soundPlayer.PlaySoundPlayer();
    }

    public void StopSoundPlayerController()
    {
        soundPlayer.StopSoundPlayer();
    }
}
