/*
 * Spawns blood splatter at this object's position through a shared splatter manager, at most once
 * per timeDelta seconds.
 */
using UnityEngine;
using SplatterSystem;

public class SplatterUp : MonoBehaviour {
    public AbstractSplatterManager splatter;
    float lastTime = 0;

    public float timeDelta = 0.1f;

	// Use this for initialization
	void Start () {
        if (splatter == null)
        {
            // Looked up by name first; a loaded copy is renamed without Unity's "(Clone)" suffix
            // so later instances find and reuse it.
            GameObject go = GameObject.Find("BloodSplatterSystem");
            if (go == null)
            {
                go = GameObject.Instantiate((GameObject)Resources.Load("BloodSplatterSystem"));
                go.transform.position = new Vector3(-9000, -9000, 0);
                go.name = "BloodSplatterSystem";
            }
            splatter = go.GetComponent<MeshSplatterManager>();
        }
	}

    public void Splat(Vector3 direction)
    {
        // lastTime starts at 0, so with timeDelta 0.1, calls in the first 0.1 s of game time are
        // dropped, as are calls within 0.1 s of a spawn.
        if (splatter != null && Time.time > lastTime + timeDelta)
        {
            splatter.Spawn(transform.position, direction);

            lastTime = Time.time;
        }
    }

    public void Splat()
    {
        Splat(Vector3.zero);
    }
}
