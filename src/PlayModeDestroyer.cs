/*
 * Removes its game object during Awake when the current scene's play mode matches one of the
 * enabled flags. It reads LoadManager's current scene data once. RabbitRush and DailyChallenge are
 * decided by the level play mode alone. Undefined and Rehearsal go on to a second switch on the
 * finer PlayMode. PlayMode.None, and any mode whose flag is false, leave the object in place.
 */
using UnityEngine;

public class PlayModeDestroyer : MonoBehaviour
{
    public bool destroyInRabbitRush;
    public bool destroyInDailyChallenge;
    public bool destroyInPlayWithFriends;
    public bool destroyInRehearsalSolo;
    public bool destroyInArenaPlay;
    public bool destroyInArenaReplay;
    public bool destroyInNormalReplay;

    void Awake()
    {
        var currScene = LoadManager.Instance.currentSceneData;
        switch (currScene.levelPlayMode)
        {
            // Undefined and Rehearsal share this branch, so a Rehearsal scene played as Arena is
            // governed by destroyInArenaPlay, not by a rehearsal flag.
            case LevelPlayMode.Undefined:
            case LevelPlayMode.Rehearsal:

                switch (currScene.playMode)
                {
                    case PlayMode.None:
                        break;
                    case PlayMode.Solo:
                        if (destroyInRehearsalSolo)
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    // The three replay variants, RandomWithPlayer, BestWithoutPlayer and
                    // BestWithPlayer, all read the single destroyInNormalReplay flag.
                    case PlayMode.RandomWithPlayer:
                        if (destroyInNormalReplay)
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    case PlayMode.BestWithoutPlayer:
                        if (destroyInNormalReplay)
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    case PlayMode.BestWithPlayer:
                        if (destroyInNormalReplay)
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    case PlayMode.Arena:
                        if (destroyInArenaPlay)
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    case PlayMode.ArenaReplay:
                        if (destroyInArenaReplay)
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    case PlayMode.WithFriends:
                        if (destroyInPlayWithFriends)
                        {
                            Destroy(this.gameObject);
                        }
                        break;
                    default:
                        break;
                }

                break;
            // The inner PlayMode is not consulted here: a RabbitRush scene is removed only if
            // destroyInRabbitRush is set, whatever its PlayMode.
            case LevelPlayMode.RabbitRush:
                if (destroyInRabbitRush)
                {
                    Destroy(this.gameObject);
                }
                break;
            case LevelPlayMode.DailyChallenge:
                if (destroyInDailyChallenge)
                {
                    Destroy(this.gameObject);
                }
                break;
            default:
                break;
        }
    }
}
