/*
 * Records which of a level's three stars are earned (par time, coins, no respawn) and converts
 * them to and from a three-character string of '1' and '0'.
 */
using System;
using System.Text;

[Serializable]
public class LevelStars
{
    public bool star1ParTime;
    public bool star2Coins;
    public bool star3NoRespawn;

    public LevelStars()
    {
    }

    public LevelStars(bool inStar1, bool inStar2, bool inStar3)
    {
        star1ParTime = inStar1;
        star2Coins = inStar2;
        star3NoRespawn = inStar3;
    }

    /// <summary>
    /// Flags are written in fixed order. For example, par time and no respawn earned without coins
    /// gives "101". Parse reads the same order, so the two round-trip.
    /// </summary>
    public override string ToString()
    {
        StringBuilder starsString = new StringBuilder();

        starsString.Append(star1ParTime ? "1" : "0");
        starsString.Append(star2Coins ? "1" : "0");
        starsString.Append(star3NoRespawn ? "1" : "0");
        return starsString.ToString();
    }

    public int GetAmountComplete()
    {
        int amount = 0;
        if (star1ParTime) amount++;
        if (star2Coins) amount++;
        if (star3NoRespawn) amount++;

        return amount;
    }

    /// <summary>
    /// This recounts the earned stars and subtracts them from the total of 3, so "101" gives 3 - 2
    /// = 1.
    /// </summary>
    public int GetAmountNotComplete()
    {
        int amount = 0;
        if (star1ParTime) amount++;
        if (star2Coins) amount++;
        if (star3NoRespawn) amount++;

        return GetAmountOfStars() - amount;
    }

    public int GetAmountOfStars()
    {
        return 3;
    }

    /// <summary>
    /// Only the exact character '1' sets a star; '0' or any other character leaves it false. Null
    /// input or a length other than 3 throws.
    /// </summary>
    public static LevelStars Parse(string st)
    {
        LevelStars l = new LevelStars();

        if (st == null)
        {
            throw new Exception("String cannot be null");
        }

        if (st.Length != 3)
        {
            throw new Exception("String not long enough, has to be 3, it is:" + st.Length);
        }

        l.star1ParTime = st[0] == '1' ? true : false;
        l.star2Coins = st[1] == '1' ? true : false;
        l.star3NoRespawn = st[2] == '1' ? true : false;

        return l;
    }

    /// <summary>
    /// Returns true only when some star goes from unearned to earned. For example, "100" to "011"
    /// is true, while "110" to "100" is false.
    /// </summary>
    public static bool IsSomethingNew(LevelStars oldStars, LevelStars newStars)
    {
        if (!oldStars.star1ParTime && newStars.star1ParTime)
            return true;
        if (!oldStars.star2Coins && newStars.star2Coins)
            return true;
        if (!oldStars.star3NoRespawn && newStars.star3NoRespawn)
            return true;		

        return false;
    }

    /// <summary>
    /// This overloads Equals for LevelStars rather than overriding object.Equals, so it runs only
    /// where the argument's static type is LevelStars. A null argument gives false.
    /// </summary>
    public bool Equals(LevelStars lS)
    {
        if(lS == null)
        {
            return false;
        }

        return star1ParTime == lS.star1ParTime &&
            star2Coins == lS.star2Coins &&
            star3NoRespawn == lS.star3NoRespawn;
    }

    public bool AllFinished()
    {
        return star1ParTime && star2Coins && star3NoRespawn;
    }

    public bool NoneFinished()
    {
        return !(star1ParTime || star2Coins || star3NoRespawn);
    }
}
