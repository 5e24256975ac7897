using UnityEngine;

/// <summary>
/// Rotates the configured gravity by the main camera's rotation every frame. With the camera rolled
/// 90 degrees, (0,-60) becomes (60,0).
/// </summary>
public class Gravitator : MonoBehaviour {

    public Vector2 gravity = new Vector2(0, -60);
    Transform rotator;

	// Use this for initialization
	void Start () {
        rotator = Camera.main.transform;

        // Start sets unrotated gravity first, so physics has a value before the first Update.
        Physics2D.gravity = gravity;
	}
	
	// Update is called once per frame
	void Update () {
        if (rotator == null)
            return;

        Vector2 g = rotator.rotation * gravity;
        // Physics2D.gravity is written only when the value changes.
        if(Physics2D.gravity != g)
            Physics2D.gravity = rotator.rotation * gravity;
	}
}
