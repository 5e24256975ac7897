using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The three quests of a level (par time, coins, no respawn). SetLevelStars draws the stars held
/// before; PlayAnimations then pops in the ones earned since.
/// </summary>
public class QuestsWidget : MonoBehaviour
{
    /// <summary>
    /// One quest line, shown done or not done; pop is scaled in when the quest is newly done.
    /// </summary>
    [Serializable]
    public class QuestStuffHolder
    {
        public GameObject done;
        public GameObject notDone;
        public RectTransform pop;

        public void SetDone(bool isDone)
        {
            done.SetActive(isDone);
            notDone.SetActive(!isDone);
        }
    }

    public QuestStuffHolder parTimeQuest;
    public QuestStuffHolder coinsQuest;
    public QuestStuffHolder noRespawnQuest;
    public TimeText parTimeText;

    [Space]
    public TweenParameters questPop;

    protected LevelStars oldStars;
    protected LevelStars newStars;

    public void SetLevelStars(LevelStars inOldStars, LevelStars inNewStars)
    {
        oldStars = inOldStars;
        newStars = inNewStars;
        DrawStars(oldStars);
    }

    protected void DrawStars(LevelStars stars)
    {
        parTimeQuest.SetDone(stars.star1ParTime);
        coinsQuest.SetDone(stars.star2Coins);
        noRespawnQuest.SetDone(stars.star3NoRespawn);
    }

    public void SetParTime(float parTime)
    {
        parTimeText.SetTime(parTime);
    }

    public void PlayAnimations(float delay)
    {
        StartCoroutine(_PlayAnimations(delay));
    }

    /// <summary>
    /// Newly done quests pop in one after another, on real time.
    /// </summary>
    private IEnumerator _PlayAnimations(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        yield return StartCoroutine(PopQuest(parTimeQuest, !oldStars.star1ParTime && newStars.star1ParTime));
        yield return StartCoroutine(PopQuest(coinsQuest, !oldStars.star2Coins && newStars.star2Coins));
        yield return StartCoroutine(PopQuest(noRespawnQuest, !oldStars.star3NoRespawn && newStars.star3NoRespawn));
    }

    private IEnumerator PopQuest(QuestStuffHolder quest, bool newlyDone)
    {
        if (!newlyDone)
        {
            yield break;
        }
        quest.SetDone(true);
        quest.pop.localScale = Vector3.zero;
        yield return quest.pop.DOScale(questPop).SetUpdate(true).WaitForCompletion();
    }
}
