/*
 * Summary header for trophies: each time it is enabled, it reads counts from the
 * AchievementsManager singleton and writes them as text. The overall total and the completed count
 * show as plain numbers, while each rarity shows its completed count over its total.
 */
using TMPro;
using UnityEngine;

public class TrophiesTitleGroup : MonoBehaviour
{
    public TextMeshProUGUI total;
    public TextMeshProUGUI totalFinished;
    public TextMeshProUGUI epic;
    public TextMeshProUGUI rare;
    public TextMeshProUGUI common;

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        // AchievementsManager.Instance must already exist when this object is enabled, because
        // Init dereferences it without a check.
        SetTotalCount(AchievementsManager.Instance.GetAllCount());
        SetTotalCompleted(AchievementsManager.Instance.GetAllCompleted());
        SetCommonCount(AchievementsManager.Instance.GetCommonCompleted(), AchievementsManager.Instance.GetCommonCount());
        SetRareCount(AchievementsManager.Instance.GetRareCompleted(), AchievementsManager.Instance.GetRareCount());
        SetEpicCount(AchievementsManager.Instance.GetEpicCompleted(), AchievementsManager.Instance.GetEpicCount());
    }

    public void SetTotalCount(int totalCount)
    {
        total.text = totalCount.ToString();
    }

    public void SetTotalCompleted(int totalCompleted)
    {
        totalFinished.text = totalCompleted.ToString();
    }

    public void SetEpicCount(int epicCompleted, int epicTotal)
    {
        // For example, 2 completed out of 7 epic trophies shows "2/7".
        epic.text = epicCompleted.ToString()+"/"+ epicTotal;
    }

    public void SetRareCount(int rareCompleted, int rareTotal)
    {
        rare.text = rareCompleted.ToString()+"/"+rareTotal;
    }

    public void SetCommonCount(int commonCompleted, int commonTotal)
    {
        common.text = commonCompleted.ToString() + "/" + commonTotal;
    }
}
