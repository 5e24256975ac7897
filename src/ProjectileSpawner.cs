#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
[SelectionBase]
public class ProjectileSpawner : MonoBehaviour, IUsable {
    public bool activateOnGameStart = true;

    public GameObject projectileMaster;
    public GameObject target;
    public bool trackTarget;
    public float initialPause;
    public float delay = 2f;
    public float force;
    public float gravityScale;

    public bool useVelocityInsteadOfForce;

    [InfoLabel("If kill oldest is UNCHECKED, tha it will prevent spawning new projectiels")]
    [Space(5)]
    public bool killOldest = true;
        
    [InfoLabel("Will use value of force for velocity")]
    public bool spawnImmediateOnStart;
    [Space(10)]
    [Tooltip("0 for infinite")] public int maxNumToKeepAlive;

    private List<GameObject> spawnedList = new List<GameObject>();
    private GameObject projectilesRoot;
    private string rootName = "____ProjectilesRoot";

    public float initalOffsetTargetDistance;
    [Space(10)]
    public Vector3 initialOffsetAbsolute = Vector3.zero;

    [HideInInspector]
    public CoroutineTimerParam timerClass;
    private Coroutine spawnCoRoutine;

    public SoundEventType onSpawnPlaySound = SoundEventType.None;
        
#region setup methods
    private void Start() {
        if(target == null) {
            Debug.LogError(this.name + " missing a target!");
            return;
        }

        if(projectileMaster == null) {
            Debug.LogError(this.name + " missing a projectile master!");
            return;
        }

        projectilesRoot = GameObject.Find(rootName);

        if(projectilesRoot == null) {
            projectilesRoot = new GameObject(rootName);
        }

        maxNumToKeepAlive = Mathf.Max(maxNumToKeepAlive, 0);
        timerClass.isActive = false;

        StartSpawnCoroutine();
    }

    void OnEnable() {
        if(!Application.isPlaying) {
            return;
        }

        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable() {
        if(!Application.isPlaying) {
            return;
        }

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    void LevelEventRecieved(System.Object sender, LevelEvent e) {
        if(e.type == LevelEvent.Type.GameStart  ||  e.type == LevelEvent.Type.ReplayStart) {
            if(activateOnGameStart) {
                timerClass.isActive = true;
            }
        }
    }

    private void StartSpawnCoroutine() {
        if(spawnCoRoutine != null) {
            return;
        }

        spawnCoRoutine = StartCoroutine(Spawn());
    }
#endregion

    private void Update() {
        if(trackTarget) {
            LookAtTarget();
        }

        Debug.DrawLine(transform.position, target.transform.position, Color.blue);
    }

    private void LookAtTarget() {
        if(target == null) {
            return;
        }

        var targetPos = target.transform.position;
        targetPos -= transform.position;
        float angle = Mathf.Atan2(targetPos.y, targetPos.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private IEnumerator Spawn() {
        yield return new WaitUntil(() => { return timerClass.isActive; });

        timerClass.duration = initialPause;
        yield return StartCoroutine(RabbitUtils.PauseFor(timerClass));

        if(spawnImmediateOnStart) {
            SpawnTheProjectile();
        }

        while(true) {
            timerClass.duration = delay;
            yield return StartCoroutine(RabbitUtils.PauseFor(timerClass));
            
            SpawnTheProjectile();
        }
    }

    private bool CheckCanSpawnMore() {
        if(maxNumToKeepAlive == 0) {
            return true;
        }

        spawnedList.RemoveAll(item => item == null);

        if(killOldest == false) {
            if(spawnedList.Count < maxNumToKeepAlive) {
                return true;
            } else {
                return false;
            }
        }

        if(spawnedList.Count < maxNumToKeepAlive) {
            return true;
        } else {
            var toRemoveNum = spawnedList.Count - maxNumToKeepAlive + 1;
            for(int i = 0; i < toRemoveNum; i++) {
                KillProjectile(spawnedList[i]);

                spawnedList[i] = null;
            }

            return true;
        }
    }

    private void KillProjectile(GameObject inGO) {
        var kills = inGO.GetComponentsInChildren<IKillable>();

        if(kills.Length > 0) {
            foreach(IKillable killable in kills) {
                killable.Die(gameObject);
            }
        } else {
            Destroy(inGO);
        }
    }

    private void SpawnTheProjectile() {
        if(projectileMaster == null) {
            return;
        }

        if(! CheckCanSpawnMore()) {
            return;
        }

        var offset = transform.position;
        offset += initialOffsetAbsolute;
        offset += ((target.transform.position - transform.position).normalized) * initalOffsetTargetDistance;

        var obj = GameObject.Instantiate(projectileMaster, offset, transform.rotation, projectilesRoot.transform);
        var rBody = obj.GetComponent<Rigidbody2D>();
        rBody.gravityScale = gravityScale;
        obj.SetActive(true);

        SoundManager.Play(onSpawnPlaySound);

        if(! useVelocityInsteadOfForce) {
            rBody.AddForce((target.transform.position - transform.position).normalized * force, ForceMode2D.Impulse);
        } else {
            rBody.velocity = (target.transform.position - transform.position).normalized * force;
        }

        var proj = obj.GetComponent<Projectile>();

        if(proj != null) {
            proj.Init();
        }

        if(maxNumToKeepAlive > 0) {
            spawnedList.Add(obj);
        }
    }

    public bool Use(GameObject caller) {
        SetIsActive(!timerClass.isActive);

        return timerClass.isActive;
    }

    public bool UnUse(GameObject caller) {
        SetIsActive(!timerClass.isActive);

        return timerClass.isActive;
    }

    public void SetIsActive(bool newActive, bool force = false) {        
        timerClass.isActive = newActive;
        StartSpawnCoroutine();
    }
}

#if UNITY_EDITOR
[CustomEditor(typeof(ProjectileSpawner))]
public class ProjectileSpawnerEditor : RabbitInspector {
    override protected void initTypes() {
        inlineClasses = new List<string>() { "timerClass" };
    }
}
#endif
