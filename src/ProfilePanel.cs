/*
 * Runs the player profile screen, which has main tabs (Arena, Bio, Opera, Trophies, Bestest) and
 * arena sub-tabs (History, Points). PreShow refreshes the Facebook block and picks the tab from
 * ProfilePanelParams, or keeps the previous one. It then rebuilds the trophy groups from the
 * achievement list, writes the carrot, respawn and death counters, and reapplies the arena
 * sub-tab. Each tab change first raises a static event carrying the new and previous tab, then
 * toggles the matching GameObject lists and sends an analytics menu event. GoBackPressed sends the
 * player to the main menu instead of back to in-game or modal routes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// Passed as the show parameter. A Undefined arenaTab leaves the stored arena sub-tab in place.
/// </summary>
public class ProfilePanelParams
{
	public ProfilePanelTabType tab;
	public ProfilePanelArenaTabType arenaTab = ProfilePanelArenaTabType.Undefined;
}

public class ProfilePanel : UIPanelBase
{
	/// <summary>
	/// These fields survive between shows of the same panel instance, so opening it without params
	/// returns to the last tab. Before any change they hold each enum's zero value.
	/// </summary>
	private ProfilePanelTabType currentTab;
	private ProfilePanelArenaTabType currentArenaTab;

	[Space]
	public Transform groupsContent;

	public TrophiesTitleGroup trophiesTitleGroup;

	public TrophiesGroup trophiesGroup;

	[Space]
	public TextMeshProUGUI pointsTotalText;
	public SpineSkinController lootboxSkin;
	public TextMeshProUGUI lootboxTypeText;
	public TextMeshProUGUI pointsText;

	[Space]
	public GameObject facebookButton;
	public TextMeshProUGUI friendsText;

	[Space]
	public TextMeshProUGUI carrotsCollected;
	public TextMeshProUGUI respawns;
	public TextMeshProUGUI deaths;
	/// <summary>
	/// ChangeArenaTab shows these two lists: history objects only for History, points objects only
	/// for Points.
	/// </summary>
	public List<GameObject> arenaHistoryActivate = new List<GameObject>();
	public List<GameObject> arenaPointsActivate = new List<GameObject>();

	[Space]
	public List<GameObject> arenaTabActivate = new List<GameObject>();
	public List<GameObject> bioTabActivate = new List<GameObject>();
	public List<GameObject> trophiesTabActivate = new List<GameObject> ();
	public List<GameObject> operaTabActivate = new List<GameObject>();
	public List<GameObject> bestestTabActivate = new List<GameObject>();

	/// <summary>
	/// This event is private but still reachable through the AddListener and RemoveListener
	/// overloads. The arena event is also public.
	/// </summary>
	private static event EventHandler<ProfilePanelEvent> profilePanelEvents;
	public static event EventHandler<ProfilePanelArenaEvent> profilePanelArenaEvents;

	public override IEnumerator PreShow(RouteParams returnValue, object param = null)
	{
		base.PreShowStaticStuff();

		UpdateFacebookState();

		if (param is ProfilePanelParams) {
			var p = (ProfilePanelParams)param;
			ChangeTab (p.tab);
			// An arena sub-tab from the params is applied only together with the Arena main tab.
			if (p.tab == ProfilePanelTabType.Arena && p.arenaTab != ProfilePanelArenaTabType.Undefined) {
				ChangeArenaTab (p.arenaTab);
			}
		} else {
			ChangeTab (currentTab);
		}
		// The trophy list is rebuilt from scratch on every show.
		TrophyFill();


		carrotsCollected.text = Data.GetCarrots ().ToString ();
		respawns.text = Data.GetRespawn ().ToString ();
		deaths.text = Data.GetDeaths ().ToString ();

		// The stored arena sub-tab is reapplied on every show, whatever the main tab. When the
		// Arena tab was chosen, listeners may therefore get more than one arena event, some with
		// the same new and previous tab.
		ChangeArenaTab (currentArenaTab);

		yield break;
	}

	public override void PostShow(RouteParams returnValue, object param = null)
	{
		base.PostShow(returnValue, param);
		SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
	}

	public void GoBackPressed () {
		var last = SingletonBase<Router>.Instance.GetLastRouteCall ();

		// With no recorded previous route there is nothing to go back to, so the main menu opens.
		if (last == null) {
			SingletonBase<Router>.Instance.StartRoute ("MAIN_MENU");
			return;
		}

		// Returning into an arena or a level route is replaced by the main menu.
		if (last.routeData != null) {
			if (last.routeData.tag == RouteTypeTag.ARENA || last.routeData.tag == RouteTypeTag.LEVEL) {
				SingletonBase<Router>.Instance.StartRoute ("MAIN_MENU");
				return;
			}
		}

		// Result, replay, pause and message panels are skipped in favour of the main menu. Any
		// other route is popped with GoBackOneRoute.
		if (last == null || 
			last.routeId == "ARENA_COMPLETED_PANEL" ||
			last.routeId == "REPLAY_PANEL" ||
			last.routeId == "EMPTY_ROUTE" ||
			last.routeId == "REPLAY_AFTER" ||
			last.routeId == "MESSAGES_PANEL" ||
			last.routeId == "PAUSE_PANEL" ||
			last.routeId == "ARENA_PAUSE_PANEL"
		) {
			SingletonBase<Router>.Instance.StartRoute ("MAIN_MENU");
		} else {
			base.GoBackOneRoute ();
		}
	}

	public void ChangeFilter () {
	}

	/// <summary>
	/// When Facebook is linked, the login button is hidden and the friend count is shown. Otherwise
	/// the button is shown and the zero-friends text is used. The button is null-checked;
	/// friendsText is not.
	/// </summary>
	private void UpdateFacebookState(){
		if(Data.GetFacebookState())
		{
			if(facebookButton != null)
			{
				facebookButton.SetActive(false);
			}
			// A null or empty friends list both fall through to the zero-friends message.
			if(SingletonBase<AppStateManager>.Instance.GetUser().friends != null && SingletonBase<AppStateManager>.Instance.GetUser().friends.Count > 0)
			{
				friendsText.text = SingletonBase<AppStateManager>.Instance.GetUser().friends.Count + " friends in game!";
			}
			else
			{
				friendsText.text = "0 friends in game. :(";
			}
		}
		else
		{
			if(facebookButton != null)
			{
				facebookButton.SetActive(true);
			}
			friendsText.text = "0 friends in game. :(";
		}
	}

	public void FacebookPressed()
	{
		try{
			// The callback re-reads the stored Facebook state on both success and failure. An
			// exception thrown by the LoginFacebook call is logged and swallowed, leaving the
			// panel as it was.
			SingletonBase<FacebookManager>.Instance.LoginFacebook((success)=>
				{
					Debug.Log(success);
					UpdateFacebookState();
				}
			);
		}catch(Exception e){
			Debug.Log(e);
		}
	}

	public void NextArrowButton(){
	}

	public void PrevArrowButton(){
	}

	private void TrophyFill()
	{
		// Old groups are cleared first so that reshowing the panel does not stack duplicate trophy
		// groups.
		RabbitUtils.DeleteAllChildren(groupsContent.gameObject);

		var list = SingletonBase<AchievementsManager>.Instance.GetAchievementList();

		// The title group is instantiated before the category groups, so it is the first child of
		// groupsContent.
		TrophiesTitleGroup title = Instantiate(trophiesTitleGroup, groupsContent);

		// One group is built per AchievementCategory value, in declaration order. A category with
		// no achievements still gets a group with an empty list.
		foreach(AchievementCategory cat in Enum.GetValues(typeof(AchievementCategory)))
		{
			FillGroup(cat, list);
        }
	}

	/// <summary>
	/// The full achievement list is scanned once per category, copying the matching entries into
	/// TrophyAchievement records that are then handed to a new TrophiesGroup.
	/// </summary>
	private void FillGroup(AchievementCategory cat, List<AchievementBase> lst){
		List<TrophyAchievement> achivs = new List<TrophyAchievement>();

		foreach(AchievementBase a in lst)
		{
			if(a.GetCategory() != cat)
				continue;

			achivs.Add(new TrophyAchievement { title = a.GetTitle(), subtitle = a.GetSubTitle(), description = a.GetDescription(), rarity = a.GetRarity(), preCompleted = a.GetPreCompleted(), completed = a.Completed() });
		}

		TrophiesGroup group = Instantiate(trophiesGroup, groupsContent);
		// GetComponent on the instance returns that same TrophiesGroup component.
		group.GetComponent<TrophiesGroup>().InitTrophyGroup(achivs, SingletonBase<AchievementsManager>.Instance.GetCategoryName(cat));
	}

	void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (CanProcessEscape ()) {
				GoBackPressed ();
			}
		}
	}

	public static void SendEvent (ProfilePanelEvent e, object sender = null) {
		// The null check is required because invoking an event that has no subscribers throws
		// NullReferenceException.
		if (profilePanelEvents != null) {
			profilePanelEvents (sender, e);
		}
	}

	public static void AddListener (EventHandler<ProfilePanelEvent> listener) {
		profilePanelEvents += listener;
	}

	public static void RemoveListener (EventHandler<ProfilePanelEvent> listener) {
		profilePanelEvents -= listener;
	}

	public static void SendArenaEvent (ProfilePanelArenaEvent e, object sender = null) {
		if (profilePanelArenaEvents != null) {
			profilePanelArenaEvents (sender, e);
		}
	}

	public static void AddListener (EventHandler<ProfilePanelArenaEvent> listener) {
		profilePanelArenaEvents += listener;
	}

	public static void RemoveListener (EventHandler<ProfilePanelArenaEvent> listener) {
		profilePanelArenaEvents -= listener;
	}

	/// <summary>
	/// This int overload lets Inspector button events pick a tab through EnumActionAttribute. The
	/// cast is unchecked, so an int outside the enum matches no tab and hides every tab list.
	/// </summary>
	[EnumActionAttribute(typeof(ProfilePanelTabType))]
	public void ChangeTab (int argument) {
		var newTab = (ProfilePanelTabType)argument;
		ChangeTab (newTab);
	}

	public void ChangeTab (ProfilePanelTabType newTab) {
		// The event is raised before currentTab is overwritten, so listeners receive the previous
		// tab as the second value.
		SendEvent (new ProfilePanelEvent (newTab, currentTab));
		currentTab = newTab;
		foreach (var g in arenaTabActivate) {
			g.SetActive (newTab == ProfilePanelTabType.Arena);
		}
		foreach (var g in bioTabActivate) {
			g.SetActive (newTab == ProfilePanelTabType.Bio);
		}
		foreach (var g in operaTabActivate) {
			g.SetActive (newTab == ProfilePanelTabType.Opera);
		}
		foreach (var g in trophiesTabActivate) {
			g.SetActive (newTab == ProfilePanelTabType.Trophies);
		}
		foreach(var g in bestestTabActivate)
		{
			g.SetActive (newTab == ProfilePanelTabType.Bestest);
		}
		// Selecting Arena reapplies the stored sub-tab, so its History or Points objects show
		// again.
		if (newTab == ProfilePanelTabType.Arena) {
			ChangeArenaTab (currentArenaTab);
		}
		// Arena has no case here, because its analytics event comes from ChangeArenaTab.
		switch (newTab) {
		case ProfilePanelTabType.Bestest:
			EventManager.Instance.SendAnalyticMenuEvent(myRoute.id,null,"best_score");
			break;
		case ProfilePanelTabType.Bio:
			EventManager.Instance.SendAnalyticMenuEvent(myRoute.id,null,"bio");
			break;
		case ProfilePanelTabType.Opera:
			EventManager.Instance.SendAnalyticMenuEvent(myRoute.id,null,"level_score");
			break;
		case ProfilePanelTabType.Trophies:
			EventManager.Instance.SendAnalyticMenuEvent(myRoute.id,null,"trophies");
			break;
		}
	}

	[EnumActionAttribute(typeof(ProfilePanelArenaTabType))]
	public void ChangeArenaTab (int argument) {
		var newTab = (ProfilePanelArenaTabType)argument;
		ChangeArenaTab (newTab);
	}

	public void ChangeArenaTab (ProfilePanelArenaTabType newTab) {
		// As in ChangeTab, the event carries the old sub-tab because the field is updated
		// afterwards.
		SendArenaEvent (new ProfilePanelArenaEvent (newTab, currentArenaTab));
		currentArenaTab = newTab;
		foreach (var g in arenaHistoryActivate) {
			g.SetActive (newTab == ProfilePanelArenaTabType.History);
		}
		foreach (var g in arenaPointsActivate) {
			g.SetActive (newTab == ProfilePanelArenaTabType.Points);
		}
		// Undefined, or any unlisted value, hides both arena lists and sends no analytics.
		switch (newTab) {
		case ProfilePanelArenaTabType.History:
			EventManager.Instance.SendAnalyticMenuEvent(myRoute.id,null,"arena_history");
			break;
		case ProfilePanelArenaTabType.Points:
			EventManager.Instance.SendAnalyticMenuEvent(myRoute.id,null,"arena_score");
			break;
		}
	}
}
