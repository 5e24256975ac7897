/*
 * Marks the first player to touch the checkpoint by swapping its on/off images, playing the
 * configured sound and passing itself to Player.SetCheckpoint, after which later touches are
 * ignored. CheckpointActivated uses every IUsable in useOnActivate and restarts the respawn
 * effect. In rush mode with all quests finished, in arena mode and in replays, the checkpoint
 * destroys itself in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Holds the sound, volume and pitch that are passed to SoundManager.Play when the checkpoint
/// activates.
/// </summary>
[Serializable]
public class SoundChooser
{
    public SoundEventType sound = SoundEventType.None;
    public float volume = 1.0f;
    public float pitch = 1.0f;
}
public class Checkpoint : MonoBehaviour
{
    public GameObject imageOn;
    public GameObject imageOff;
    public GameObject respawnFX;

    public bool overridesTeleport = false;
    private bool activated = false;

    [InfoLabel("Use if this chekpoint has to be differentiated on a replay (for usage of use on activate)")]
    public float replayCheckpointIdentifier = 0.0f;

    public List<GameObject> useOnActivate = new List<GameObject>();
    public SoundChooser sound;

    void Awake()
    {
        if (LoadManager.IsRushAndAllQuestsFinished() 
            || SingletonBase<LoadManager>.Instance.currentSceneData.playMode == PlayMode.Arena
            || LevelLifecycleManager.IsReplay())
        {
            Destroy(this.gameObject);
        }
    }

	// Use this for initialization
	void Start ()
    {
        imageOn.SetActive(false);
        imageOff.SetActive(true);
	}

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // The activated flag makes the first player touch the only one that counts.
        if (activated)
            return;

        if (collision.tag == TAGS.PLAYER)
        {
            Player lcScrp = collision.GetComponent<Player>();
            if (lcScrp != null)
            {
                activated = true;
                imageOn.SetActive(true);
                imageOff.SetActive(false);
                SoundManager.Play(sound.sound, sound.volume, sound.pitch);
                lcScrp.SetCheckpoint(this);
            }
        }
    }

    public Vector2 GetCheckpointPosition()
    {
        return this.transform.position;
    }

    public bool CheckpointActivated(GameObject caller)
    {
        foreach (var tA in useOnActivate)
        {
            // Null entries and objects without an IUsable are skipped.
            if (tA != null && tA.GetComponent<IUsable>() != null)
            {
                tA.GetComponent<IUsable>().Use(this.gameObject);
            }
        }

        if (respawnFX != null)
        {
            respawnFX.SetActive(false);
            respawnFX.SetActive(true);
        }

        return true;
    }
}
