/*
 * Shows a highscore list in one of three tabs (friends, region, world), each backed by a handler
 * from GlobalHighscoreHandlersHelper. PreShow restores the saved tab, initializes the handlers and
 * forces a first draw. The counter widget's callback forces every handler to refresh and then
 * redraws. ActivateTab highlights the tab, stores the choice through Data.ChangeReplayType and
 * asks the handler for rows; its callback starts DrawList, which fades the list out and rebuilds
 * it, then ScrollToPlayerScore centers the player's row and fades the list back in. The shared
 * activeTab field lets DrawList drop results for a tab that is no longer shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using DG.Tweening;

public class GlobalHighscoresPanel : UIPanelBase
{
    /// <summary>
    /// Each draw destroys and recreates this object's children. Its RectTransform is the part that
    /// scrolls, its parent is the viewport, and the viewport's parent must hold a ScrollRect.
    /// </summary>
    public GameObject listContent;
    /// <summary>
    /// Cloned once per row on the region and world tabs, so the prefab must carry a
    /// GlobalHighscoreListEntry component.
    /// </summary>
    public GameObject highscoreListEntry;
    public GameObject highscoreFriendListEntry;
    /// <summary>
    /// Cloned at most once per draw, where the ranks stop being consecutive.
    /// </summary>
    public GameObject highscoreSeparator;
    /// <summary>
    /// Appended after the rows on the friends tab while not logged in to Facebook; the invite
    /// prefab below is appended instead when logged in.
    /// </summary>
    public GameObject highscoreFacebook;
    public GameObject highscoreFacebookInvite;
    /// <summary>
    /// Turned on in PreShow and turned off only when ScrollToPlayerScore finishes.
    /// </summary>
    public GameObject highscoreLoading;
    public CanvasGroup listCanvasGroup;
    public float listFadeInTime = 0.2f;

    [Space(4f)]
    public DownCounterWidget counter;
    public Text upperTimeText;
    public Text lowerTimeText;
    public Text runText;
    public Text placementText;

    public SingleObjectActivateWidget friendTab;
    public SingleObjectActivateWidget regionTab;
    public SingleObjectActivateWidget worldTab;

    [Space(4f)]
    public int topPlayerCount = 20;
    public int aroundPlayerCount = 4;

    /// <summary>
    /// Blocks a second login while one is pending; the login callback clears it.
    /// </summary>
    private bool facebookLoading;

    /// <summary>
    /// The tab last requested. DrawList compares it with handler.type to discard late responses.
    /// </summary>
    HighscoreType activeTab = HighscoreType.world;

    /// <summary>
    /// Order matters: SetupInitialTabs sets activeTab, and Init creates the handlers that
    /// ActivateTab reads. force is needed because the tab is unchanged, so without it no fetch
    /// would start.
    /// </summary>
    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        SetupInitialTabs();
        GlobalHighscoreHandlersHelper.Init();
        highscoreLoading.SetActive(true);
        ActivateTab(activeTab, true);

        if (counter != null)
        {
            // Refreshes each handler that exists, then redraws the current tab with force, because
            // the tab has not changed.
            counter.Init(() =>
            {
                if (GlobalHighscoreHandlersHelper.friendsHandler != null)
                {
                    GlobalHighscoreHandlersHelper.friendsHandler.ForceUpdate();
                }

                if (GlobalHighscoreHandlersHelper.regionHandler != null)
                {
                    GlobalHighscoreHandlersHelper.regionHandler.ForceUpdate();
                }

                if (GlobalHighscoreHandlersHelper.worldHandler != null)
                {
                    GlobalHighscoreHandlersHelper.worldHandler.ForceUpdate();
                }
                
                ActivateTab(activeTab, true);
            });
        }

        yield break;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            GoBackOneRoute();
        }
    }

    /// <summary>
    /// The callback ignores err and result, so the friends tab is refreshed and shown whether the
    /// login succeeded or failed.
    /// </summary>
    public void OnHighscoreFacebookButton()
    {
        if (!RabbitNetworkManager.Instance.facebookLoggedIn && !facebookLoading)
        {
            facebookLoading = true;
            RabbitNetworkManager.Instance.LoginFacebook((err, result) =>
            {
                GlobalHighscoreHandlersHelper.friendsHandler.ForceUpdate();
                ActivateTab(HighscoreType.friends, true);
                facebookLoading = false;
            });
        }
    }

    public void OnHighscoreFacebookInviteButton()
    {
        if (RabbitNetworkManager.Instance.facebookLoggedIn)
        {
            FB.Mobile.AppInvite(new Uri("http://game-site.example"), new Uri("http://game-site.example/img/site/group6.png"), delegate (IAppInviteResult result)
            {
                Debug.Log(result.RawResult);
            });
        }
    }

    void SetupInitialTabs()
    {
        Data.SetupReplayType();
        activeTab = Data.replayType;
    }

    /// <summary>
    /// Integer overload that casts to HighscoreType. It never forces, so selecting the tab already
    /// shown fetches nothing.
    /// </summary>
    public void ActivateTab(int tab)
    {
        ActivateTab((HighscoreType)tab);
    }

    /// <summary>
    /// The highlight and the title follow tab, while the fetch uses whatever Data.ChangeReplayType
    /// returns.
    /// </summary>
    public void ActivateTab(HighscoreType tab, bool force = false)
    {
        friendTab.ActivateOption(false);
        regionTab.ActivateOption(false);
        worldTab.ActivateOption(false);

        var oldTab = activeTab;
        activeTab = Data.ChangeReplayType(tab);

        switch (tab)
        {
            case HighscoreType.friends:
                friendTab.ActivateOption(true);
                runText.text = "FRIENDS <color=\"#FFFFFF77\">HIGHSCORES</color>";
                break;
            case HighscoreType.region:
                regionTab.ActivateOption(true);
                runText.text = "REGION <color=\"#FFFFFF77\">HIGHSCORES</color>";
                break;
            case HighscoreType.world:
                worldTab.ActivateOption(true);
                runText.text = "INTERGALACTIC <color=\"#FFFFFF77\">HIGHSCORES</color>";
                break;
        }

        // Example: moving from world to region fetches; pressing region again while region is
        // shown only re-highlights it.
        if (oldTab != activeTab || force)
        {
            GlobalHighscoreHandler handler = null;
            switch (activeTab)
            {
                case HighscoreType.friends:
                    handler = GlobalHighscoreHandlersHelper.friendsHandler;
                    break;
                case HighscoreType.region:
                    handler = GlobalHighscoreHandlersHelper.regionHandler;
                    break;
                case HighscoreType.world:
                    handler = GlobalHighscoreHandlersHelper.worldHandler;
                    break;
            }

            // The callback can arrive after the user has switched tabs; DrawList catches that
            // case.
            handler.GetList(topPlayerCount, aroundPlayerCount, list =>
            {
                StartCoroutine(DrawList(handler, list));
            });
        }
    }

    IEnumerator DrawList(GlobalHighscoreHandler handler, List<NetworkHighscoreRow> list)
    {
        // Example: a world response that arrives after switching to friends is dropped here.
        if (activeTab != handler.type) yield break;

        yield return new WaitUntil(() => panelShownAndReady);

        // The list is fully faded out before the old rows go, so the rebuild is not visible.
        yield return listCanvasGroup.DOFade(0f, 0.2f).WaitForCompletion();

        GlobalHighscoreListEntry playerEntry = null;

        // Destroy takes effect at the end of the frame, which is why ScrollToPlayerScore waits a
        // frame before measuring.
        foreach (Transform go in listContent.transform)
        {
            Destroy(go.gameObject);
        }

        // This text remains if no row matches the player's id.
        placementText.text = "Unranked";

        GameObject separatorObject = null;

        // separatorRank counts the rows drawn. Example: ranks 1 to 20 are followed by 57; at the
        // 21st row separatorRank is 21, which is not 57, so one separator goes before that row.
        int separatorRank = 0;
        bool putSeparator = false;
        foreach (var entry in list)
        {
            // On the friends tab without a login, only the player's own row is kept. Its rank is
            // set to 1, so it matches separatorRank and no separator appears.
            if (activeTab == HighscoreType.friends && !RabbitNetworkManager.Instance.facebookLoggedIn)
            {
                if (entry.id != RabbitNetworkManager.Instance.player.id) continue;
                //Copy platform score into highlighted place if player is not logged in into facebook
                entry.rank = 1;
            }

            separatorRank++;

            if (!putSeparator && separatorRank != entry.rank)
            {
                separatorObject = Instantiate(highscoreSeparator);
                separatorObject.transform.SetParent(listContent.transform);
                separatorObject.transform.localScale = Vector3.one;
                separatorObject.SetActive(true);
                putSeparator = true;
            }

            GameObject entryObject = null;
            if (activeTab == HighscoreType.friends)
            {
                entryObject = Instantiate(highscoreFriendListEntry);
            }
            else
            {
                entryObject = Instantiate(highscoreListEntry);
            }
            GlobalHighscoreListEntry component = entryObject.GetComponent<GlobalHighscoreListEntry>();
            component.Init(entry);
            entryObject.transform.SetParent(listContent.transform);
            entryObject.transform.localScale = Vector3.one;
            entryObject.SetActive(true);

            // The player's row is highlighted and kept as the scroll target. If several rows
            // matched, the last one wins.
            if (entry.id == RabbitNetworkManager.Instance.player.id)
            {
                component.SetHighlighted(true);
                placementText.text = entry.rank.GetOrdinalString() + " place!";
                playerEntry = component;
            }
        }

        if (activeTab == HighscoreType.friends && !RabbitNetworkManager.Instance.facebookLoggedIn)
        {
            Debug.Log("facebook not logged in on info panel");
            var entryObject = Instantiate(highscoreFacebook);
            entryObject.transform.SetParent(listContent.transform);
            entryObject.transform.localScale = Vector3.one;
            entryObject.SetActive(true);
        }

        if (activeTab == HighscoreType.friends && RabbitNetworkManager.Instance.facebookLoggedIn)
        {
            Debug.Log("facebook not logged in info panel");
            var entryObject = Instantiate(highscoreFacebookInvite);
            entryObject.transform.SetParent(listContent.transform);
            entryObject.transform.localScale = Vector3.one;
            entryObject.SetActive(true);
        }

        // If the player is not in the list, the list is scrolled to the top instead.
        StartCoroutine(ScrollToPlayerScore(playerEntry));
    }

    /// <summary>
    /// It waits one frame so the destroyed rows are gone, then forces a canvas update so the rects
    /// hold their laid-out sizes before they are read.
    /// </summary>
    IEnumerator ScrollToPlayerScore (GlobalHighscoreListEntry entry)
    {
        yield return new WaitUntil(() => panelShownAndReady);
        //Scroll the list so that player entry is in the middle of the list
        yield return null;
        Canvas.ForceUpdateCanvases();

        RectTransform listContentRect = listContent.transform as RectTransform;
        RectTransform listContentParentRect = listContent.transform.parent as RectTransform;
        if (entry != null)
        {
            RectTransform entryRect = entry.transform as RectTransform;
            // Example: a 600-unit viewport, a 100-unit row at y -1000 and 2000 units of content
            // give an offset of 250 and a target of 750, inside the clamp range 0 to 1400.
            float offset = listContentParentRect.rect.height / 2 - entryRect.rect.height / 2;
            listContentRect.anchoredPosition = new Vector2(0, Mathf.Clamp(-entryRect.anchoredPosition.y - offset, 0, listContentRect.rect.height - listContentParentRect.rect.height));
            // Stops any running inertia so it does not override the position just set.
            listContentParentRect.parent.GetComponent<ScrollRect>().StopMovement();
        }
        else
        {
            listContentRect.anchoredPosition = Vector2.zero;
            listContentParentRect.parent.GetComponent<ScrollRect>().StopMovement();
        }

        highscoreLoading.SetActive(false);

        // This fade-in matches the 0.2-second fade-out in DrawList.
        listCanvasGroup.DOFade(1f, 0.2f);
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
    }
}
