using UnityEngine;
using TMPro;
using DG.Tweening;

/// <summary>
/// One row of a ranked list: rank, name, level, skin, country and either a time (with its gap to
/// the best time) or points. Delimiter rows use only the show and hide animations. Any text left
/// unassigned in the prefab is skipped.
/// </summary>
public class RankedListEntry : MonoBehaviour
{
    public TextMeshProUGUI rankingText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI pointsText;
    public TextMeshProUGUI countryText;
    public TimeText timeText;
    public TimeText diffTimeText;
    public SpineSkinController skin;

    [Space]
    public GameObject timeGroup;
    public GameObject pointsGroup;

    [Space]
    public CanvasGroup canvasGroup;
    public TweenParameters showFade;
    public TweenParameters hideFade;

    private bool hideFinished = false;

    public void SetRanking(int rank)
    {
        if (rankingText != null) rankingText.text = rank.ToString();
    }

    public void SetName(string inName)
    {
        if (nameText != null) nameText.text = inName;
    }

    public void SetLevel(int level)
    {
        if (levelText != null) levelText.text = level.ToString();
    }

    public void SetSkin(string skinName)
    {
        if (skin != null) skin.SetSkin(skinName);
    }

    public void SetCountry(string country)
    {
        if (countryText != null) countryText.text = country;
    }

    /// <summary>
    /// Shows the time and, beside it, how far it is behind the best time.
    /// </summary>
    public void SetTime(float time, float bestTime)
    {
        if (timeGroup != null) timeGroup.SetActive(true);
        if (pointsGroup != null) pointsGroup.SetActive(false);
        if (timeText != null) timeText.SetTime(time);
        if (diffTimeText != null) diffTimeText.SetTimes(time, bestTime);
    }

    /// <summary>
    /// Switches the row from a time to points.
    /// </summary>
    public void SetPointType()
    {
        if (timeGroup != null) timeGroup.SetActive(false);
        if (pointsGroup != null) pointsGroup.SetActive(true);
    }

    public void SetPoints(int points)
    {
        if (pointsText != null) pointsText.text = points.ToString();
    }

    public void DoShowAnimation(bool noAnimation)
    {
        hideFinished = false;
        if (canvasGroup == null) return;
        if (noAnimation)
        {
            canvasGroup.alpha = 1f;
            return;
        }
        canvasGroup.alpha = 0f;
        canvasGroup.DOFade(1f, showFade).SetUpdate(true);
    }

    /// <summary>
    /// HideAnimationFinished turns true once the row has faded out.
    /// </summary>
    public void DoHideAnimation()
    {
        hideFinished = false;
        if (canvasGroup == null)
        {
            hideFinished = true;
            return;
        }
        canvasGroup.DOFade(0f, hideFade).SetUpdate(true).OnComplete(() =>
        {
            hideFinished = true;
        });
    }

    public bool HideAnimationFinished()
    {
        return hideFinished;
    }
}
