/*
 * Scores one flight for the star rating. While the player is in FLY or SHOOTING, the fly part
 * grows linearly with time since the flight began, and bounces off colliders with the jumpica
 * material add to a jump part. Time spent IDLE drains both parts. Update restarts
 * coolCurrentStartTime on each switch between flying and idle, so the same field measures flight
 * time and idle time. StopCounting freezes all of this, and GetScore and NumberOfStars then read
 * the frozen total.
 */
using UnityEngine;

public class PlayerScoring : MonoBehaviour {

    public float timeFactor = 10f;
    public float firstStarScore = 20f;
    public float secondStarScore = 40f;
    public float thirdStarScore = 80f;

    public PhysicsMaterial2D jumpicaMaterial;

    private Player player;
    private Rigidbody2D playerRbody;
    
    private float coolScore;    

    private float coolCurrentStartTime;
    private float coolStopTime;
    private float scoreFlyPart;
    private float scoreJumpPart;

    private int numberOfConsecutiveJumps; //only for jump part of score!



    private bool inProgress, stopCounting;

    public static readonly string KEY_COINS = "Coins";
    public static readonly string KEY_DIAMONDS = "Diamonds";


    // Use this for initialization
    void Start () {
        player = GetComponent<Player>();
        playerRbody = player.GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {

        // States other than FLY, SHOOTING and IDLE change nothing here, so inProgress and the
        // start time carry over unchanged.
        if (!stopCounting && (player.state == PLAYERSTATE.FLY
            || player.state == PLAYERSTATE.SHOOTING))
        {
            // Only the first frame of a flight restarts the clock and the bounce streak; later
            // frames keep the same start time.
            if (!inProgress)
            {
                coolCurrentStartTime = Time.time;
                numberOfConsecutiveJumps = 0; //only for jump part of score!
            }

            inProgress = true;
        }
        else if (!stopCounting && (player.state == PLAYERSTATE.IDLE))
        {
            numberOfConsecutiveJumps = 0; //only for jump part of score!

            // Leaving a flight restarts the clock, so ReduceScore measures idle time from the
            // moment the player stopped.
            if (inProgress)
            {
                coolCurrentStartTime = Time.time;
                
            }
     
            inProgress = false;
        }


        if (!stopCounting && (player.state == PLAYERSTATE.FLY
            || player.state == PLAYERSTATE.SHOOTING))
        {

            AddScore();
        }
        else if (!stopCounting && (player.state == PLAYERSTATE.IDLE))
        {
            ReduceScore();
        }
	}

    public int NumberOfStars()
    {
        // GetScore returns 0..1, so multiplying by 100 puts it back on the scale of the star
        // thresholds; for example, fly 30 plus jump 10+20 gives 60, which passes 40 but not 80, so
        // 2 stars.
        float score = GetScore()* 100;
        print("myscore:" + score);
        if (score >= thirdStarScore)
        {
            return 3;
        }
        else if (score >= secondStarScore)
        {
            return 2;
        }
        else if (score >= firstStarScore)
        {
              return 1;
        }
        return 0;
    }

    public float GetScore()
    {
        float myScore = 0;
        myScore = (scoreFlyPart + scoreJumpPart);
        myScore = Mathf.Clamp(myScore, 0, 100);
        return myScore / 100;
    }

    void AddScore()
    {
        if (stopCounting)
            return;

        // Assigns rather than adds, so each flight's fly part is recomputed from its own start: 3
        // s of flight at timeFactor 10 gives 30, whatever an earlier flight earned.
        scoreFlyPart = (Time.time - coolCurrentStartTime) * timeFactor;
    }

    void ReduceScore()
    {
        // Runs every idle frame with the square of the whole idle time so far, so the drain speeds
        // up; after 2 s idle, each frame removes 4 from each part, and both parts are floored at
        // 0.
        float reduceScorePart = Mathf.Pow(Time.time - coolCurrentStartTime, 2f);
        scoreFlyPart -= reduceScorePart;
        scoreJumpPart -= reduceScorePart;

        scoreFlyPart = Mathf.Max(scoreFlyPart, 0);
        scoreJumpPart = Mathf.Max(scoreJumpPart, 0);

        
    }

    public void CollidedWith(Collider2D collider)
    {
        if (stopCounting)
            return;

        if (collider.sharedMaterial == jumpicaMaterial)
        {

            // numberOfConsecutiveJumps counts bounces in the current flight, so the first bounce adds
            // 10, the second 20 and each later one 30.
            if (numberOfConsecutiveJumps == 0)
            {
                scoreJumpPart += 10;
            }
            else if (numberOfConsecutiveJumps == 1)
            {
                scoreJumpPart += 20;
            }
            else if (numberOfConsecutiveJumps >= 2)
            {
                scoreJumpPart += 30;
            }
            numberOfConsecutiveJumps++;
        }
    }

    public void StopCounting()
    {        
        coolStopTime = Time.time;
        stopCounting = true;
    }
}
