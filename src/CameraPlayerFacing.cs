/*
 * Shifts the camera horizontally toward the player's facing side after a flip and lets the shift
 * fade. DoCameraFlip or DoFlip sets HOffset from the player's distance to the camera target.
 * PreMove, registered at Start, smooth-damps HOffset toward zero and applies it as an influence on
 * every camera step.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraPlayerFacing : MonoBehaviour, IPreMover
{
    public int PrMOrder { get { return 3000; } set { } }

    Rigidbody2D playerRbody;
    Player player;

	public float TransitionSmoothness = 0.5f;
	public float initialOffset = 5f;

	public float maxOffset = 10;
	public float minOffset = 1f;

    float lastFlipTime = -10f;
    float minFlipTimeInterval = 0.6f;

    float HOffset;
	float _offSmooth;
	ProCamera2D cam;
	bool active;

    void OnEnable()
	{
		active = true;
	}

	void OnDisable()
	{
		active = false;
	}

	void Start()
	{
		player = GetComponent<Player>();
        playerRbody = GetComponent<Rigidbody2D>();
		cam = ProCamera2D.Instance;
		ProCamera2D.Instance.AddPreMover(this);
	}

    public void DoCameraFlip()
    {
		if (!active || player == null)
			return;

        float facingMod = player.facingRight ? 1f : -1f;

        // No shift is set while wall jumping or sliding.
        if (player.state == PLAYERSTATE.WALL_JUMPING || player.state == PLAYERSTATE.WALL_SLIDING)
        {
            facingMod = 0;
            return;
        }

        DoFlip(facingMod);
    }

	/// <summary>
	/// Called with no argument, it sets HOffset to 0 but still records the flip time.
	/// </summary>
	public void DoFlip(float facingMod = 0)
	{   
        float timeMod = 1f;
        // A flip within 0.6 s of the previous one shrinks both limits to 40%.
        if (Time.time - lastFlipTime < minFlipTimeInterval)
        {
            timeMod = 0.4f;
        }

        float playerDist = Mathf.Abs(cam.CameraTargetPosition.x - player.transform.position.x);

        float cameraOffsetDist = Mathf.Max(playerDist, minOffset);

        // For example, a player 2 units from the target, facing right, with maxOffset 10 gives 3 ×
        // 2 = 6. A quick flip back gives -6, which is clamped to -4.
        HOffset = Mathf.Clamp((3 * cameraOffsetDist) * facingMod, -maxOffset * timeMod, maxOffset * timeMod);
        HOffset = Mathf.Clamp(HOffset, -cam.ScreenSizeInWorldCoordinates.x * timeMod, cam.ScreenSizeInWorldCoordinates.x * timeMod);

		// Resetting the SmoothDamp velocity makes every flip decay from rest.
		_offSmooth = 0;

        lastFlipTime = Time.time;
	}
	
	public void PreMove(float deltaTime)
	{
		if (!active)
			return;

        Debug.DrawLine(cam.CameraTargetPosition, cam.CameraTargetPosition + new Vector3(HOffset, 10, 0), Color.red);

		HOffset = Mathf.SmoothDamp(HOffset, 0, ref _offSmooth, TransitionSmoothness);
		cam.ApplyInfluence(new Vector2(HOffset, 0));
	}
}
