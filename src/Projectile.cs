/*
 * Projectile that, once Init is called, turns to face its velocity and dies when its optional
 * lifetime runs out. Each collision stops the forced rotation and shortens the remaining lifetime.
 * IKillable lets a spawner kill spawned objects without knowing their type.
 */
using UnityEngine;
using DG.Tweening;

interface IKillable {
    void Die();
    void Die(GameObject killer);
}

public class Projectile : MonoBehaviour, IKillable {

    private Rigidbody2D rBody;
    private DOTweenPath dTween;
    public float lifeTime;
    public float collisionLifeTimeLost;
    public bool needFerr2DZFix;
    /// <summary>
    /// Static counter shared by all projectiles, giving each one an increasing id.
    /// </summary>
    public static int projectileIDNumerator = 0;
    private int projectileID = -1;

    private bool stopForcedRotation;
    private bool started;
    private StopWatch tmr;
    private bool dead;

    private void Start () {
        rBody = GetComponent<Rigidbody2D>();
        dTween = GetComponent<DOTweenPath>();

        if(lifeTime > 0) {
            tmr = new StopWatch(lifeTime);
        }

        projectileID = projectileIDNumerator;
        projectileIDNumerator += 1;

        if(needFerr2DZFix  &&  projectileID != -1) {
            var meshRenderer = GetComponent<MeshRenderer>();
            // Lowers the sorting order by id modulo 32, so id 33 draws one step below the prefab's
            // order.
            meshRenderer.sortingOrder = meshRenderer.sortingOrder - (projectileID % 32);
        }
    }

    private void Update() {
        if(!started) {
            return;
        }

        if(tmr != null && tmr.Passed()) {
            Die();
            return;
        }

        if(!stopForcedRotation) {
            var multiply = 1f;

            if(rBody.velocity.y < 0) {
                multiply = -1;
            }

            // Vector2.Angle is unsigned (0 to 180), so the sign is taken from the vertical
            // velocity; velocity (0,-1) gives -90.
            rBody.rotation = Vector2.Angle(Vector2.right, rBody.velocity) * multiply;
        }
    }

    public void Init() {
        started = true;
    }

    void OnCollisionEnter2D(Collision2D coll) {
        stopForcedRotation = true;

        if(collisionLifeTimeLost > 0 && tmr != null) {
            tmr.ModifyTime(-collisionLifeTimeLost);
        }
    }

    public void Die() {
        if(dead) {
            return;
        }

        dead = true;
        rBody.isKinematic = false;

        // With a DOTweenPath, only the tweens are killed and the object stays; without one, it is
        // destroyed.
        if(dTween != null) {
            dTween.DOKill();
        }  else {
            Destroy(this.gameObject);
        }
    }

    public void Die(GameObject killer) {
        Die();
    }
}
