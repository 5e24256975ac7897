/*
 * Moves each layer by a fraction of the main camera's frame-to-frame movement, giving a relative
 * parallax that also runs in edit mode. Start caches the camera and its position. Update shifts
 * every layer and then stores the new camera position for the next frame's delta. The public
 * methods pause or resume the updates.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Parallax : MonoBehaviour {

	public ParallaxLayer[] layers;
	
	public bool workInEditor = true;
	bool working = true;

	private Transform target;
	private Vector3 lastTargetPosition;
	public float smoothing = 0.01f;
    public float minY;
    public float maxY;

    void Start () {
		target = Camera.main.transform;
		lastTargetPosition = target.transform.position;
	}
	
	void Update () {

		// Application.isEditor is also true in play mode inside the editor, so clearing
		// workInEditor stops it there too.
		if(Application.isEditor && !workInEditor){
			return;
		}

		if(!working){
			return;
		}

		Vector3 targetPos = target.transform.position;

		for (int i=0;i<layers.Length;i++) 
        {
            // X uses only the camera's movement since the last frame, scaled.
            float xDelta = (target.position.x - lastTargetPosition.x) * layers[i].scaleX;
            float targetX = layers[i].transf.position.x + xDelta;

            // Lerping toward x plus xDelta reduces to a move of xDelta times smoothing: a camera
            // shift of 2 with scaleX 0.5 and smoothing 0.01 moves the layer 0.01.
            float parallaxX = Mathf.Lerp(layers[i].transf.position.x, targetX, smoothing);

            // Y is negated relative to x: the camera rising by 1 with scaleY 0.5 sets the target
            // 0.5 lower.
            float yDelta = (lastTargetPosition.y - target.position.y) * layers[i].scaleY;
            float targetY = layers[i].transf.position.y + yDelta;

            float parallaxY = Mathf.Lerp(layers[i].transf.position.y, targetY, smoothing);

            layers[i].transf.position = new Vector3(parallaxX, parallaxY, layers[i].transf.position.z);
		}
		lastTargetPosition = target.transform.position;
	}

	public void DisableParallax(){
		working = false;
	}

	public void EnableParallax(){
		working = true;
	}
}
