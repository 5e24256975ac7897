/*
 * Sends anything with ITeleportable that touches it, by trigger or collision, to a child target
 * after a short delay, with an effect and a sound. The target child is found or created in edit
 * mode too, and its sprites are hidden only during play so it stays visible while editing.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]
public class Teleporter : MonoBehaviour {

    public Transform target;
    public GameObject fx;
    public float teleportDelay = .1f;

    void Start() {
        CreateTarget();

        if(Application.isPlaying) {
            foreach(var r in target.GetComponentsInChildren<SpriteRenderer>()) {
                r.enabled = false;
            }
        }
    }

    private void CreateTarget() {
        if(target != null) {
            return;
        }

        target = transform.Find("Target");

        if(target == null) {
            target = (new GameObject("Target")).transform;
            target.SetParent(transform);
            target.localScale = Vector3.one;
            // A newly created target starts two units right and up from the teleporter.
            target.localPosition = new Vector3(2, 2, 0);

            var obj = (new GameObject("TargetImage")).transform;
            obj.SetParent(target);
            obj.localScale = Vector3.one;
            obj.localPosition = Vector3.zero;
        }
    }

    void Update () {
        if(Application.isEditor) {
            if(target != null) {
                Debug.DrawLine(transform.position, target.position, Color.cyan);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        var interactableGo = other.gameObject.GetComponent<ITeleportable>();

        if(interactableGo != null) {
            StartCoroutine(MoveObjectToTarget(other.gameObject, interactableGo));
        }
    }

    private IEnumerator MoveObjectToTarget(GameObject inGO, ITeleportable teleportInterface) {
        if(fx != null) {
            fx.SetActive(true);
            fx.transform.position = inGO.transform.position;

            if(fx.GetComponent<ParticleSystem>()) {
                fx.GetComponent<ParticleSystem>().Play();
            }
        }
        SoundManager.Play(SoundEventType.Electricity);
        // Each contact starts its own coroutine, so an object entering both trigger and collision
        // is moved twice.
        yield return new WaitForSeconds(teleportDelay);

        // The target position is read after the delay, so a target that moves in the meantime is
        // honoured.
        teleportInterface.TeleportTo(target.position);
    }

    void OnCollisionEnter2D(Collision2D coll) {
        var interactableGo = coll.gameObject.GetComponent<ITeleportable>();

        if(interactableGo != null) {
            StartCoroutine(MoveObjectToTarget(coll.gameObject, interactableGo));
        }
    }
}
