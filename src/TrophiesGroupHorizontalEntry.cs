/*
 * A row that holds up to two trophy cards: InitGroup instantiates the card prefab under this row
 * for each non-null achievement and keeps a reference to each card it creates.
 */
using UnityEngine;

public class TrophiesGroupHorizontalEntry : MonoBehaviour
    {
        public TrophyEntry first;
        public TrophyEntry second;
        public TrophyEntry entry;

    public void InitGroup(TrophyAchievement inFirst,TrophyAchievement inSecond=null)
        {
        // A null first achievement leaves the row empty, even when a second one is given.
        if (inFirst == null)
        {
            return;
        }
        var temp = Instantiate(entry, transform);
            first = temp.GetComponent<TrophyEntry>();
            first.InitTrophy(inFirst);

        if (inSecond!=null)
        {
            temp = Instantiate(entry, transform);
            second = temp.GetComponent<TrophyEntry>();
            second.InitTrophy(inSecond);
        }
       
    }

    }
