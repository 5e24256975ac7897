/*
 * Places every layer at the negated main-camera position scaled per layer, keeping its z. A
 * layer's x and y therefore depend only on where the camera is now, not on earlier frames.
 * Disabling the component or calling DisableParallax stops the updates. The camera reference is
 * refreshed once, when the level prepares its intro.
 */
using UnityEngine;

// absolute parallax - it will be applied against camera position
[ExecuteInEditMode]
public class ParallaxApsolute : MonoBehaviour {

	public ParallaxLayer[] layers;
	
	public bool workInEditor = true;

	private Transform target;

    bool disabled;

    bool active = true;

	void Start ()
    {
		target = Camera.main.transform;
        if (Application.isPlaying)
        {
            LevelManager.AddLevelEventListener(OnLevelPrepareForIntro);
        }
	}

    void OnLevelPrepareForIntro(System.Object sender, LevelEvent e)
    {
        if(e.type == LevelEvent.Type.PrepareForLevelIntro)
        {
            target = Camera.main.transform;
            // Unsubscribing after the first PrepareForLevelIntro makes this refresh happen only
            // once.
            LevelManager.RemoveLevelEventListener(OnLevelPrepareForIntro);
        }
    }

    void OnEnable()
    {
        active = true;
    }

    void OnDisable()
    {
        active = false;
    }
	
	void Update ()
    {
        if (!active || disabled)
        {
            return;
        }

        if (target == null)
        {
            return;
        }
		for (int i=0; i < layers.Length; i++) 
        {
            // With the camera at (10, 4) and scales (0.2, 0.5), the layer is placed at (-2, -2).
            float xDelta = -target.position.x * layers[i].scaleX;
            float yDelta = -target.position.y * layers[i].scaleY;
            layers[i].transf.position = new Vector3(xDelta, yDelta, layers[i].transf.position.z);
		}
	}

	public void DisableParallax(){
		disabled = true;
	}

	public void EnableParallax(){
		disabled = false;
	}
}
