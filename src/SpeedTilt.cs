/*
 * Tilts an image about the z axis in proportion to the rigidbody's speed, leaning toward its
 * horizontal direction. The tilt freezes while the character is dead, and the image stands upright
 * while wall sliding.
 */
using UnityEngine;

public class SpeedTilt : MonoBehaviour {

	public float maxSpeed = 10;
	public float maxTiltDeg = 20;
    public bool inverseSide;

	Rigidbody2D rBody;
    Character character;
    public GameObject imageToTilt;

	void Awake () {
		rBody = GetComponent<Rigidbody2D>();
	    character = GetComponent<Character>();
	}

    void Update()
    {
        if (rBody == null || imageToTilt == null)
        {
            return;
        }

        if(character != null)
        {
            if(character.state == PLAYERSTATE.DEAD)
            {
                return;
            }
        }

	    if (character != null && (character.state == PLAYERSTATE.WALL_SLIDING || character.state == PLAYERSTATE.WALL_SLIDING_WIND_UP))
        {
            if (imageToTilt.transform.rotation != Quaternion.identity)
            {
                imageToTilt.transform.rotation = Quaternion.identity;
            }
	    }
        else
        {
	        // With maxSpeed 10 and maxTiltDeg 20, velocity (5, -5) has speed 7.07, which gives
	        // 0.707 × 20 ≈ 14.1°. Speeds above maxSpeed cap at 20°, and Mathf.Sign treats x = 0 as
	        // positive.
	        imageToTilt.transform.rotation = Quaternion.AngleAxis(Mathf.Min(1f, rBody.velocity.magnitude/maxSpeed)*maxTiltDeg*Mathf.Sign(rBody.velocity.x) * (inverseSide ? -1 : 1), Vector3.forward);
	    }
	}
}
