/*
 * A rival character driven by eventReplayer. It starts flying at the scene's start position, and
 * each new opponent gets a lower sorting order. Its trail appears on ReplayStart. Speed limits and
 * stop checks only run when not replaying. Touching a WIN trigger once sets CARROT and sends
 * OpponentFinished. The static Init and GetInstance load an opponent scene from an asset bundle,
 * and a temporary OpponentLoader polls each frame for the object by name, stores it deactivated
 * and then destroys itself.
 */
using System.Collections;
using AssetBundles;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Opponent : Character {

    /// <summary>
    /// Shared by all opponents and lowered before each use, so the first opponent gets -2 and the
    /// next -3.
    /// </summary>
    static int sortingLayer = -1;

    private void Start () {
        state = PLAYERSTATE.FLY;

        // Unity's object truthiness checks that a start position exists before reading it.
        if (SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition()) {
            rBody.position = SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition().transform.position;
        }
        StartCoroutine(InitParticles());

        playerImage.GetComponentInChildren<Renderer>().sortingOrder = GetNextSortingLayer();

        eventReplayer.SetRigidBody(rBody, this);

        trailHolder.SetActive(false);
    }

    int GetNextSortingLayer () {
        sortingLayer--;
        return sortingLayer;
    }

    private void OnEnable () {
        if (Application.isPlaying == false) return;
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    private void OnDisable () {
        if (Application.isPlaying == false) return;
        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    void LevelEventRecieved (object sender, LevelEvent e) {
        if (e.type == LevelEvent.Type.ReplayStart) {
            trailHolder.SetActive(true);
        }
    }

    private void Update () {
        if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.SHOOTING) {
            if (rBody.velocity.magnitude > lastMaxSpeed) {
                lastMaxSpeed = rBody.velocity.magnitude;
            }
        }
        const float MIN_WALLSLIDE_VELOCITY = 0.1f;
        // The wall-slide sound plays only during replay, while wall sliding with vertical speed
        // over 0.1, and stops otherwise.
        if ((_state == PLAYERSTATE.WALL_SLIDING || _state == PLAYERSTATE.WALL_SLIDING_WIND_UP) && eventReplayer.isReplaying) {
            if (Mathf.Abs(rBody.velocity.y) > MIN_WALLSLIDE_VELOCITY) {
                SoundManager.Play(SoundEventType.WallSlide, gameObject);
            } else {
                SoundManager.Stop(SoundEventType.WallSlide, gameObject);
            }
        } else {
            SoundManager.Stop(SoundEventType.WallSlide, gameObject);
        }
    }

    private void FixedUpdate () {
        // During replay the recorded events drive the body, so the stop check and speed limit are
        // skipped. Facing and event updates run every step.
        if (!eventReplayer.isReplaying) {
            if (state != PLAYERSTATE.BASE && state != PLAYERSTATE.WIND_UP && state != PLAYERSTATE.DEAD)
                CheckStop();
            MaxSpeedLimit();
        }
        CheckFacing();
        eventReplayer.UpdateEvents();
    }

    private void OnTriggerEnter2D (Collider2D other) {
        if (other.tag == TAGS.WIN) {
            if (state == PLAYERSTATE.DEAD) {
                return;
            }
            // The flag keeps repeated WIN contacts from starting the coroutine again.
            if (!waitForLooseStarted) {
                waitForLooseStarted = true;
                StartCoroutine(WaitForLoose());
            }
        } else if (other.tag == TAGS.SHOORIKEN) {

        } else if (other.tag == TAGS.KILL) {
            Die(other.gameObject);
        }
    }

    IEnumerator WaitForLoose () {
        // The sound plays before the dead check, but a dead opponent keeps its state and sends no
        // event.
        SoundManager.Play(SoundEventType.Lose, 1, 1, false);
        if (state == PLAYERSTATE.DEAD) {
            yield break;
        }
        state = PLAYERSTATE.CARROT;
        SingletonBase<EventManager>.Instance.SendPlayerEvent(new PlayerEvent(PlayerEvent.Type.OpponentFinished, Time.time));
    }

    private void OnCollisionEnter2D (Collision2D coll) {
        if (IsLandableTag(coll.collider.tag)) {

            // A downward contact normal means a ceiling was hit. The relative velocity is
            // reflected off it and scaled by roofBounceMultiplier.
            if (coll.contacts [0].normal.y < 0) {

                rBody.velocity = Vector2.Reflect(coll.relativeVelocity, coll.contacts [0].normal) * roofBounceMultiplier;
            }

            // A contact at or below the body's centre counts as standing, tracked until
            // OnCollisionExit2D removes it.
            if (coll.contacts [0].point.y <= rBody.position.y) {
                standingOnList.Add(new ColliderTracker(coll.collider));
            }

            if (state == PLAYERSTATE.FLY || state == PLAYERSTATE.SHOOTING) {

                PlayLandingSound();

                lastCollisionNormal = coll.contacts [0].normal;
            }

        } else if (coll.collider.tag == TAGS.KILL) {
            Die(coll.gameObject, false, true, false);
        }
    }

    public void OnCollisionExit2D (Collision2D coll) {
        if (IsLandableTag(coll.collider.tag)) {
            RemoveColliderTracker(coll.collider);
        }
    }


    protected class OpponentLoader : MonoBehaviour {
        public void WaitForInstance (string gameObjectName) {
            StartCoroutine(_WaitForInstance(gameObjectName));
        }

        IEnumerator _WaitForInstance (string gameObjectName) {
            var tmp = GameObject.Find(gameObjectName);

            // Exits at once if an instance is already set. Otherwise it searches by name each
            // frame, then deactivates and keeps the first match.
            while (_instance == null) {
                tmp = GameObject.Find(gameObjectName);
                if (tmp != null) {
                    _instance = tmp;
                    tmp.SetActive(false);
                    break;
                }
                yield return null;
            }
            Destroy(gameObject);
        }
    }
    protected static GameObject _instance;

    protected static OpponentLoader opponentLoader;

    bool waitForLooseStarted;
    public static void Init () {
        string gameObjectName = "+Opponent";
        string sceneToLoad = "OpponentScene";

        // Only one load and loader runs at a time.
        if (opponentLoader == null) {
            AssetBundleManager.LoadLevel(Data.allLevelsBundleName, sceneToLoad, true);
            GameObject opponentLoaderGO = new GameObject("OpponentLoader");
            opponentLoaderGO.AddComponent<OpponentLoader>();

            opponentLoader = opponentLoaderGO.GetComponent<OpponentLoader>();
            opponentLoader.WaitForInstance(gameObjectName);
        }
    }



    /// <summary>
    /// The instance is found in a later frame, so the first call can return null.
    /// </summary>
    public static GameObject GetInstance () {
        if (_instance == null) {
            Init();
        }
        return _instance;
    }



}
