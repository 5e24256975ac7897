/*
 * Performs the app's one-time startup when its Awake runs: data structures and app state are
 * initialized, the asset bundle manager is set up, and a series of global singletons is created by
 * reading their Instance. Language, ads, rank and replay data, and notifications are then
 * initialized. A coroutine waits for the scene's UI singletons. Start opens the main menu route
 * when the level is the main menu.
 */
using UnityEngine;
using System.Collections;

public class InitManager : SingletonBase<InitManager> {
	
	static int debugHowManyTimes = 0;
	
	// Use this for initialization
	protected override void Awake () {
		
		base.Awake();
		
		// Skips all setup when the flag from the base class is set, so only the surviving instance
		// initializes.
		if( willBeDestroyedImmedately ){
			return;
		}

		DataStructures.Init();
		SingletonBase<AppStateManager>.Instance.Init();

		AssetBundles.AssetBundleManager.SetSourceAssetBundleDirectory("/");
		AssetBundles.AssetBundleManager.Initialize();
		
		UITransitionCanvas uiTrasition = SceneSingletonBase<UITransitionCanvas>.Instance;
		
		GlobalSettings globalSettings = SingletonBase<GlobalSettings>.Instance;
		
		// These locals are not used again; reading each Instance is the point.
		EventManager eventMgr = SingletonBase<EventManager>.Instance;
		TimeManager timeMgr = SingletonBase<TimeManager>.Instance;
		SoundManager soundMgr = SingletonBase<SoundManager>.Instance;
		ZenririoNetworkManager hubContentMgr = SingletonBase<ZenririoNetworkManager>.Instance;
		
		StartCoroutine(InitSceneSingletons());
		
		Router router = SingletonBase<Router>.Instance;
		AchievementsManager achievementsManager = SingletonBase<AchievementsManager>.Instance;
		AnalyticsManager analyticsManager = SingletonBase<AnalyticsManager>.Instance;
		BillingManager billingManager = SingletonBase<BillingManager>.Instance;
		FacebookManager facebookManager = SingletonBase<FacebookManager>.Instance;
		AdsManager ads = SingletonBase<AdsManager>.Instance;
		
		Language.Init();
		
		ads.Init(true);
		
		Data.SetupRankScope();
		Data.SetupReplayType();

		NotificationsManager.Init();
		
		if(Application.isEditor){
			DebugSingleton debugManager = SingletonBase<DebugSingleton>.Instance;	
		}
		
		// The counter is static, so it persists across instances and logs an error from the second
		// Awake on.
		debugHowManyTimes++;
		if(debugHowManyTimes > 1){
			Debug.LogError("InitManager shouldn't be here more than once, but it is?!");
		}
		
		DataStructures.Init();
		
		// Outside the preload level, showPreload is turned off.
		if( LevelLifecycleManager.IsThisPreload() == false){
			Data.showPreload = false;	
		}
	}
	
	public IEnumerator Start(){
		if( LevelLifecycleManager.IsThisMainMenu() ){
			SingletonBase<Router>.Instance.StartRoute("MAIN_MENU", null, null);
		}
		yield break;
	}
	
	IEnumerator InitSceneSingletons(){
		
		UIRoot routeUI = SceneSingletonBase<UIRoot>.Instance;
		UITransitionCanvas transitionCanvas = SceneSingletonBase<UITransitionCanvas>.Instance;
		
		// Yields one frame at a time while both lookups return null, and retries only the ones
		// still missing.
		while( routeUI == null && transitionCanvas == null ){
			
			yield return null;
			
			if( routeUI == null ){
				routeUI = SceneSingletonBase<UIRoot>.Instance;
			}
			if( transitionCanvas == null ){
				transitionCanvas = SceneSingletonBase<UITransitionCanvas>.Instance;
			}
		}
	}
	
	void OnEnable(){
		
		// Listeners are added and removed only in play mode.
		if( Application.isPlaying == false){
			return;
		}
		
		//LevelEvents
		LevelManager.AddLevelEventListener(LevelEventRecieved);
		//PlayerEvents
		EventManager.AddPlayerEventListener(PlayerEventRecieved);
	}
	
	void OnDisable(){
		
		if( Application.isPlaying == false){
			return;
		}
		
		LevelManager.RemoveLevelEventListener(LevelEventRecieved);
		EventManager.RemovePlayerEventListener(PlayerEventRecieved);
	}
	
	void LevelEventRecieved(object sender, LevelEvent e){
		
	}
	
	void PlayerEventRecieved(object sender, PlayerEvent e){
		
	}
	
	/// <summary>
	/// Logs an error if the current scene has no start position, or if its win condition is
	/// TOUCH_WIN and no object has the TAGS.WIN tag.
	/// </summary>
	protected void CheckForInitOfLevelStuff(){
		
		if(SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition() == null ){
			Debug.LogError("Missing +++StartPosition!");
		}
		
		if( SingletonBase<LoadManager>.Instance.currentSceneData.levelSettings.GetWinCondition() == WinCondition.TOUCH_WIN ){
			GameObject winTag = GameObject.FindGameObjectWithTag(TAGS.WIN);
			if(winTag == null){
				Debug.LogError("No Carrot (Win tag) condition!");				
			}
		}
	}
}
