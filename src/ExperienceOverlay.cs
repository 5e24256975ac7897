using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Shows gained experience (UIEvent ShowXp with XPParams) one gain at a time: the panel slides in,
/// the bar fills from the points held before to the points after, passing into the next level when
/// nextLevelLimit is reached, and the panel slides out. showingOverlay is shared with
/// AchievementOverlay so the two never overlap, and both wait for a route in allowedRouteIds.
/// </summary>
public class ExperienceOverlay : MonoBehaviour
{
    public static bool showingOverlay = false;
    public static List<string> allowedRouteIds = new List<string>
    {
        "MAIN_MENU", "LEVEL_SELECT", "LEVEL_INFO", "LEVEL_INFO_D", "GOLD_RECIEVED", "PROFILE_PANEL", "ARENA_MAIN", "ARENA_SUMMARY"
    };

    public RectTransform myPanel;
    public TweenParameters panelShow;
    public TweenParameters panelHide;

    [Space]
    public Slider xpBar;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI xpText;
    public float fillDuration = 1f;
    public float pauseAfterFill = 1.5f;

    bool showingAnimation;
    Queue<XPParams> showingQueue = new Queue<XPParams>();

    private void OnEnable()
    {
        myPanel.anchoredPosition = new Vector2(0, panelHide.value);
        UIRoot.AddUIListener(UIRecieved);
    }

    private void OnDisable()
    {
        UIRoot.RemoveUIListener(UIRecieved);
    }

    void UIRecieved(object sender, UIEvent e)
    {
        if (e.eventType == UIEvent.Type.ShowXp && e.param is XPParams)
        {
            showingQueue.Enqueue((XPParams)e.param);
        }
    }

    private void Update()
    {
        if (showingQueue.Count > 0 && !showingAnimation && !showingOverlay)
        {
            showingOverlay = true;
            showingAnimation = true;
            StartCoroutine(ShowXp(showingQueue.Dequeue()));
        }
    }

    IEnumerator ShowXp(XPParams xp)
    {
        yield return new WaitUntil(() =>
        {
            RouteCall current = SingletonBase<Router>.Instance != null ? SingletonBase<Router>.Instance.GetCurrentRouteCall() : null;
            return current != null && allowedRouteIds.Contains(current.routeId);
        });

        int levelNumber = xp.nextLevelNumber - 1;
        int low = xp.currentLevelLimit;
        int high = xp.nextLevelLimit;
        int from = xp.xpCurrent;
        int to = xp.xpCurrent + xp.xpGained;
        DrawXp(levelNumber, from, low, high);

        yield return myPanel.DOAnchorPosY(panelShow).SetUpdate(true).WaitForCompletion();

        // A gain past nextLevelLimit fills the bar, moves to the next level and fills on up to
        // nextNextLevelLimit.
        if (to >= high)
        {
            yield return StartCoroutine(Fill(levelNumber, from, high, low, high));
            levelNumber++;
            from = high;
            low = high;
            high = xp.nextNextLevelLimit;
        }
        yield return StartCoroutine(Fill(levelNumber, from, Mathf.Min(to, high), low, high));

        yield return new WaitForSecondsRealtime(pauseAfterFill);
        yield return myPanel.DOAnchorPosY(panelHide).SetUpdate(true).WaitForCompletion();

        showingAnimation = false;
        showingOverlay = false;
    }

    IEnumerator Fill(int levelNumber, int from, int to, int low, int high)
    {
        float points = from;
        yield return DOTween.To(() => points, (float p) =>
        {
            points = p;
            DrawXp(levelNumber, Mathf.RoundToInt(p), low, high);
        }, to, fillDuration).SetUpdate(true).WaitForCompletion();
    }

    void DrawXp(int levelNumber, int points, int low, int high)
    {
        levelText.text = levelNumber.ToString();
        xpText.text = points + "/" + high;
        xpBar.value = high > low ? (float)(points - low) / (high - low) : 1f;
    }
}
