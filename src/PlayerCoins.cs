/*
 * Counts what the player picks up in a level: touching a coin-tagged trigger adds a diamond when
 * the level is a replay and a coin otherwise. In the coin case it also reports the pickup to the
 * Player and records it as a control event. A static lookup later reads the count from the
 * player-tagged object, and gives the level's full coin count instead when the level's stars have
 * star2Coins set.
 */
using UnityEngine;

public class PlayerCoins : MonoBehaviour {
    private Rigidbody2D playerRbody;
    private Player player;
    private int _coins;
    private int _diamonds;
    public int coins
    {
        get
        {
            return _coins;
        }
        private set
        {
            _coins = value;
        }
    }
    public int diamonds
    {
        get
        {
            return _diamonds;
        }
        private set
        {
            _diamonds = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        playerRbody = GetComponent<Rigidbody2D>();
        player = GetComponent<Player>();
        coins = 0;
        diamonds = 0;
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        // Short-circuiting means Coin.PickedUp() is evaluated only once the player exists, is not
        // dead and has not won, and a false result skips the count.
        if (other.tag == TAGS.COIN && ((player != null) && player.state != PLAYERSTATE.DEAD && !player.GetPlayerWon() && other.GetComponent<Coin>().PickedUp()))
        {
            if (LevelLifecycleManager.IsReplay())
            {
                diamonds++;
            }
            else
            {
                coins++;
                if (player)
                {
                    player.SendPlayerEvent(PlayerEvent.Type.CoinPickup, 0, false);
                    player.eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.CoinPickup);
                }
            }
            
        }
    }


    
    public static int GetCoinsCollected()
    {
        PlayerCoins playerCoins = null;
        if (GameObject.FindGameObjectWithTag(TAGS.PLAYER))
        {
            playerCoins = GameObject.FindGameObjectWithTag(TAGS.PLAYER).GetComponent<PlayerCoins>();
        }
        // Returns 0 when no player-tagged object carries this component or when no scene data is
        // loaded.
        if (playerCoins == null || LoadManager.Instance.currentSceneData == null)
        {
            return 0;
        }
        LevelStars levelStars = null;
        if (LoadManager.Instance.currentSceneData.levelPlay != null)
        {
            levelStars = LoadManager.Instance.currentSceneData.levelPlay.GetLevelStars();
        }
       
        // With star2Coins set, the level's total coinCount is reported no matter how many coins
        // were actually touched.
        return (levelStars != null && levelStars.star2Coins) ? (LoadManager.Instance.currentSceneData.levelData.coinCount) : playerCoins.coins;
            
    }

    
}
