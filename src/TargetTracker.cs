/*
 * Turns this object about the z axis each frame so its local x axis points at the target, and
 * draws a blue debug line to it.
 */
using UnityEngine;

public class TargetTracker : MonoBehaviour
{
    public GameObject target;
    public bool trackTarget = true;

    // Use this for initialization
    protected void Start()
    {
        if (target == null)
        {
            Debug.LogError(name + " missing a target!");
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (trackTarget)
        {
            LookAtTarget();
        }
        Debug.DrawLine(this.transform.position, target.transform.position, Color.blue);
    }

    void LookAtTarget()
    {
        Vector3 diff = target.transform.position;
        diff = diff - transform.position;
        // Atan2 gives the offset's angle from the x axis: a target directly above yields 90°, one
        // directly left 180°.
        float strz = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        this.transform.rotation = Quaternion.AngleAxis(strz, Vector3.forward);
    }
}
