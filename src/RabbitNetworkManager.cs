/*
 * Acts as the game's single client for its REST backend and for Game Center and Facebook sign-in,
 * kept alive as a singleton MonoBehaviour. Awake wires the platform events, then waits until both
 * Game Center auth and Facebook init have reported before InitialPlayerSetup chooses a locally
 * saved player, a Game Center or Facebook account, or the NOUSER state. Most server calls are a
 * public wrapper that starts an Api* coroutine, which awaits serverCheckCaller.CCheckServer,
 * checks RabbitNetwork.isOnline, sends a UnityWebRequest built from player.authToken, player.id or
 * player.country, and reports through callback(err, result). Replies are usually merged into the
 * shared player object with JsonUtility.FromJsonOverwrite, several offline writes set
 * RabbitNetwork.shouldSyncOnNextOnline, and the Facebook flows share one stored callback per flow.
 */
using UnityEngine;
using System.Collections;
using System;
using SA.Common.Models;
using UnityEngine.Networking;

public class RabbitNetworkManager : SingletonBase<RabbitNetworkManager> {

	/// <summary>
	/// The current user. Request URLs are built from its authToken, id or country, so it must be
	/// set before any Api* coroutine that reads it runs. Many replies overwrite its fields in place
	/// instead of replacing the object.
	/// </summary>
	public NetworkUser player;
	/// <summary>
	/// Holds the last reply of the all-level rank requests for world, friends or region; each of
	/// those requests replaces it.
	/// </summary>
	public NetworkRankings rankings;
	/// <summary>
	/// Friends-plus-world rankings built by ApiGetAllUserRankData for this player's id; the same
	/// value is also written to OfflineData.
	/// </summary>
	public NetworkAllLevelCombinedRankings allRankings;

	/// <summary>
	/// Scratch parse of a reply's error field, shared by ApiGetUserData and
	/// ApiLoginAndGetUserDataFacebook; each one overwrites it before reading it.
	/// </summary>
	NetworkMessage messageCheck;

	/// <summary>
	/// Created in AddCallers during Awake. The Api* coroutines yield on its CCheckServer before
	/// reading RabbitNetwork.isOnline, so it has to exist before the first request.
	/// </summary>
	public ServerCheckCaller serverCheckCaller;

	/// <summary>
	/// Set only from the Game Center auth result; InitialPlayerSetup reads it to decide whether to
	/// try the Apple login path first.
	/// </summary>
	bool gameCenterLoggedIn = false;

	/// <summary>
	/// True once Facebook reports a logged-in session through init or auth; LoginFacebook,
	/// LogoutFacebook and the friend checks branch on it.
	/// </summary>
	public bool facebookLoggedIn = false;
	/// <summary>
	/// Loaded means the friend list came back from Facebook, updated means it was then saved to the
	/// server. Together they decide whether login reloads friends and what the two
	/// IsFacebookLoadedFriends* checks return.
	/// </summary>
	public bool facebookFriendsLoaded = false;
	public bool facebookFriendsUpdated = false;

	/// <summary>
	/// One slot per flow: a second LoginFacebook, LogoutFacebook or LoadFacebookFriends started
	/// before the first has finished replaces the stored callback, so only the latest caller is
	/// told the result.
	/// </summary>
	callback loginCallback;
	callback logoutCallback;
	callback friendsCallback;

	/// <summary>
	/// Compared and sent by the CheckForDeviceTokenUpdating overloads; while it is empty they
	/// schedule retries instead of sending.
	/// </summary>
	string deviceToken = string.Empty;

	public int bestGamesPerRequest = 10;
	public int randomGamesPerRequest = 10;

	public int numberOfGhosts = 3;

	/// <summary>
	/// Must run before any request, because the Api* coroutines yield on
	/// serverCheckCaller.CCheckServer.
	/// </summary>
	void AddCallers(){
		serverCheckCaller = gameObject.AddComponent<ServerCheckCaller>();
	}

	/// <summary>
	/// Result convention: err is null on success and the payload is in result. On failure err
	/// carries a message and result is usually null, though some paths also pass the message itself
	/// or the level name as result.
	/// </summary>
	public delegate void callback (string err, object result = null);

	/// <summary>
	/// Returns true only after it has already invoked cb with an error, so callers continue on
	/// false and report nothing more for that failure. A transport error or a negative response
	/// code also marks the game offline; 404 and 500 report a fixed message without changing online
	/// status. Any other code, for example 400 or 503, returns false and the body is then parsed as
	/// a normal reply.
	/// </summary>
	bool CheckForFail(UnityWebRequest www, callback cb){
		if(www.isNetworkError || www.responseCode < 0){
			//Something went wrong
			Debug.LogError(www.error);
			RabbitNetwork.SetOnlineStatus(false, true);
			// A transport error passes Unity's error text; a negative code with no transport error
			// passes the code as a string, e.g. "-1".
			if(www.isNetworkError) cb(www.error);
			else cb(www.responseCode.ToString());
			return true;
		}
		if(www.responseCode == 404 || www.responseCode == 500){
			Debug.LogError("404 or 500 error");
			cb("404 or 500 error");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Order matters here: the caller component is added before anything can request, the Facebook
	/// listeners and the Game Center auth handler are attached before either Init runs, and
	/// WaitForInit is started before the Init calls so it is already polling when the completion
	/// flags get set.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		// A duplicate singleton instance stops here, so it adds no caller component, listeners or
		// coroutine of its own.
		if(willBeDestroyedImmedately) return;
		AddCallers();
		SetupListeners();
		// Attached before GameCenterManager.Init so an auth result raised during Init still
		// reaches OnGameCenterAuthFinished.
		GameCenterManager.OnAuthFinished += OnGameCenterAuthFinished;
		StartCoroutine(WaitForInit());
		GameCenterManager.Init();
		SA.Common.Pattern.Singleton<SPFacebook>.Instance.Init();
	}

	/// <summary>
	/// Marks Game Center auth as finished whether it succeeded or failed, so a failed sign-in does
	/// not hold up WaitForInit; gameCenterLoggedIn alone records the outcome.
	/// </summary>
	void OnGameCenterAuthFinished (SA.Common.Models.Result res) {
		//Handle GC Auth finish result here
		if (res.IsSucceeded) {
			gameCenterLoggedIn = true;
			Debug.Log("Gamecenter auth success");
		} else {
			gameCenterLoggedIn = false;
			Debug.Log("Gamecenter auth failed");
		}
		RabbitNetwork.gameCenterAuthFinished = true;

	}

	/// <summary>
	/// Shows the Game Center loading step, blocks until both gameCenterAuthFinished and
	/// facebookInitFinished are true, then marks that step done and runs InitialPlayerSetup.
	/// </summary>
	IEnumerator WaitForInit(){
		PreloaderManager.StartGameCenterLoading();
		yield return new WaitUntil(() => RabbitNetwork.gameCenterAuthFinished && RabbitNetwork.facebookInitFinished);
		PreloaderManager.SetGameCenterDone();
		InitialPlayerSetup();
	}

	void OnGameCenterViewDismissed(){
		InitialPlayerSetup();
	}

	/// <summary>
	/// Called once Facebook has initialised. If a session already exists it records it in Data and
	/// loads the user data, which in turn may load and save friends before InitialPlayerSetup runs.
	/// </summary>
	void OnFacebookInit(){
		facebookLoggedIn = false;
		if(SA.Common.Pattern.Singleton<SPFacebook>.Instance.IsLoggedIn){
			facebookLoggedIn = true;
			Data.SetFacebookState(true);
			print("Facebook already logged in");
			// No caller asked for this login, so a logging delegate is placed in the slot;
			// OnFacebookUserDataLoaded invokes loginCallback unconditionally and needs something
			// there.
			loginCallback = delegate (string err, object result) {
				print("Loaded facebook friends and stuff");
			};
			LoadFacebookUserData();
		}
		// Set in both cases so WaitForInit can continue with or without a Facebook session.
		RabbitNetwork.facebookInitFinished = true;
	}

	public void LoginFacebook(callback cb){
		//If facebookLoggedIn is true we can assume that all the registering is done and we just update.
		//If not we start the login and register if nothing goes wrong
		loginCallback = cb;
		// Not logged in: Login is started and OnFacebookAuthFinished continues the flow. Already
		// logged in: the user data is reloaded directly. Either path ends by invoking
		// loginCallback from the auth or user-data handler.
		if(!facebookLoggedIn) {
			print("Starting facebook Login");
			SA.Common.Pattern.Singleton<SPFacebook>.Instance.Login();
		}else{
			LoadFacebookUserData();
		}
	}

	/// <summary>
	/// When no session exists the callback is answered at once with an error; otherwise the result
	/// comes later through OnFacebookLogout.
	/// </summary>
	public void LogoutFacebook(callback cb) {
		logoutCallback = cb;
		if(!facebookLoggedIn) {
			print("Already logged out");
			cb("Already logged out");
		} else {
			SA.Common.Pattern.Singleton<SPFacebook>.Instance.Logout();
		}
	}

	/// <summary>
	/// The stored logout callback is told of success before the flag is cleared.
	/// </summary>
	void OnFacebookLogout() {
		logoutCallback(null, "Logout");
		facebookLoggedIn = false;
	}

	/// <summary>
	/// The outcome is taken from SPFacebook.IsLoggedIn rather than from the result object. Success
	/// saves the state and loads user data; failure answers the waiting login callback at once.
	/// </summary>
	void OnFacebookAuthFinished(FB_Result result) { 
		if( SA.Common.Pattern.Singleton<SPFacebook>.Instance.IsLoggedIn ) {   
			facebookLoggedIn = true;
			Data.SetFacebookState(true);
			LoadFacebookUserData();
			print("Facebook logged in");
		} else {
			facebookLoggedIn = false;
			loginCallback("Unable to login to facebook");
			print("Failed to facebook log in");
		}  
	}

	void LoadFacebookUserData() {
		//Save/update user
		SPFacebook.OnUserDataRequestCompleteAction += OnFacebookUserDataLoaded;
		print("started load facebok user data");
		SA.Common.Pattern.Singleton<SPFacebook>.Instance.LoadUserData();

		//Save facebook id in case it changed or syncing issue?
		SaveFacebookId(SA.Common.Pattern.Singleton<SPFacebook>.Instance.UserId, delegate(string err, object res){

		});
	}

	/// <summary>
	/// Completes a Facebook login: sends analytics via SetUserData, then either loads friends
	/// before answering loginCallback, or answers it straight away when friends are already saved
	/// to the server.
	/// </summary>
	void OnFacebookUserDataLoaded(FB_Result result){
		SPFacebook.OnUserDataRequestCompleteAction -= OnFacebookUserDataLoaded;
		if(result.Error == null) {
			print("Loaded in as facebook user data: " + SA.Common.Pattern.Singleton<SPFacebook>.Instance.userInfo.FirstName + " " + SA.Common.Pattern.Singleton<SPFacebook>.Instance.userInfo.LastName);
			SetUserData(delegate(string e, object r) {
				print("Sent user analytics data");
			});
			// Friends are fetched until they have been saved to the server once; after that, login
			// completes without reloading them.
			if(facebookLoggedIn && !facebookFriendsUpdated) {
				//Load in facebooks friends of the user
				print("Loading facebook friends - already logged in");
				// 1000 is the friend count requested from Facebook. loginCallback is invoked when
				// the friend flow reports back, whether the save succeeded or not, since err2 is
				// not checked.
				LoadFacebookFriends(1000, delegate(string err, object result2) {
					loginCallback(null, "Friends loaded");
				});
			}else{
				loginCallback(null, "Already has friends loaded");
			}

		}else{
			Debug.LogError(result.Error);
			loginCallback("Unable to load facebook user data");
			print("Unable to load facebook user data");
		}
	}

	/// <summary>
	/// Stores cb in the single friends slot, subscribes the completion handler for this request and
	/// asks Facebook for up to amount friends.
	/// </summary>
	public void LoadFacebookFriends(int amount, callback cb){
		friendsCallback = cb;
		SPFacebook.OnFriendsDataRequestCompleteAction += OnFacebookFriendsDataLoaded;
		SA.Common.Pattern.Singleton<SPFacebook>.Instance.LoadFrientdsInfo(amount);
	}

	void OnFacebookFriendsDataLoaded(FB_Result res){
		// Unsubscribed first so the handler runs once per LoadFacebookFriends request.
		SPFacebook.OnFriendsDataRequestCompleteAction -= OnFacebookFriendsDataLoaded;
		if(res.Error == null) {
			print("Loaded " + SA.Common.Pattern.Singleton<SPFacebook>.Instance.friendsList.Count + " facebook friends.");
			facebookFriendsLoaded = true;

			//Save the friends to the server
			SetUpFacebookFriends(SA.Common.Pattern.Singleton<SPFacebook>.Instance.friendsIds.ToArray(), friendsCallback);
		}else{
			print("Facebook friends data load failed");
			friendsCallback("Facebook friends data load failed");
		}
	}

	/// <summary>
	/// True in the window after the Facebook friend list has loaded but before the server save
	/// succeeded; the next method is true once that save has set facebookFriendsUpdated.
	/// </summary>
	public bool IsFacebookLoadedFriendsNotSaved(){
		return facebookLoggedIn && facebookFriendsLoaded && !facebookFriendsUpdated;
	}

	public bool IsFacebookLoadedFriendsSaved(){
		return facebookLoggedIn && facebookFriendsLoaded && facebookFriendsUpdated;
	}

	/// <summary>
	/// Freezes game time while the Facebook UI has focus and restores normal speed afterwards. The
	/// device token retries wait with WaitForSecondsRealtime, so they keep counting while time is
	/// frozen.
	/// </summary>
	void OnFocusChanged(bool focus){
		if(!focus) {
			//Pause the game
			Time.timeScale = 0;
		} else {
			//Set time back to realtime
			Time.timeScale = 1;
		}
	}

	void SetupListeners(){
		// Attached in Awake before SPFacebook Init, so init, auth, logout and focus events all
		// reach this instance.
		SPFacebook.OnFocusChangedAction += OnFocusChanged;
		SPFacebook.OnInitCompleteAction += OnFacebookInit; 
		SPFacebook.OnAuthCompleteAction += OnFacebookAuthFinished;
		SPFacebook.OnLogOut += OnFacebookLogout;
	}

	/// <summary>
	/// Chooses how the player is set up, in priority order: a locally saved player, then a Game
	/// Center account (falling back to Facebook), then a Facebook account, otherwise NOUSER. The
	/// branches set RabbitNetwork.networkInit once they reach a result.
	/// </summary>
	void InitialPlayerSetup(){
		PreloaderManager.StartLoginLoading();
		// A locally saved player is restored without a user request; the state becomes PREFUSER
		// and only the server check is started.
		if(NetworkUser.IsPlayerSaved()){
			player = new NetworkUser();
			player.FillSavedPlayerData();
			RabbitNetwork.ChangeState(NETWORKSTATE.PREFUSER);
			RabbitNetwork.networkInit = true;
			serverCheckCaller.CheckServer();
		}else if(gameCenterLoggedIn){
			//Time to check on server if a user is tied to this game center login and if the user has
			//saved the data in a profile before and such
			LoginAndGetUserDataApple(delegate(string err1, object result1) {
				if(!string.IsNullOrEmpty(err1)){
					//The user has not been saved before, so make a new one with apple id
					//Try facebook
					if(facebookLoggedIn){
						//Time to check on server if a user is tied to this fb login and if the user has
						//saved the data in a profile before and such
						LoginAndGetUserDataFacebook(delegate(string err2, object result2) {
							if(!string.IsNullOrEmpty(err2)){
								//No user saved, tell router to handle ft
								RabbitNetwork.ChangeState(NETWORKSTATE.NOUSER);
								RabbitNetwork.networkInit = true;
							}else{
								//User saved, now we save the data somehow and commence the game
								PreloaderManager.SetLoginDone();
								print(err2);
								RabbitNetwork.networkInit = true;
							}
						});
					}else{
						//No facebook logged in
						RabbitNetwork.ChangeState(NETWORKSTATE.NOUSER);
						RabbitNetwork.networkInit = true;
					}
				}else{
					//User saved, now we save the data somehow and commence the game
					PreloaderManager.SetLoginDone();
					print(err1);
					RabbitNetwork.networkInit = true;
				}
			});
		}else if(facebookLoggedIn){
			//Time to check on server if a user is tied to this fb login and if the user has
			//saved the data in a profile before and such
			LoginAndGetUserDataFacebook(delegate(string err, object result) {
				if(!string.IsNullOrEmpty(err)){
					//The user has not been saved before, so make a new one with facebook id, tell router to handle that step.
					RabbitNetwork.ChangeState(NETWORKSTATE.NOUSER);
					RabbitNetwork.networkInit = true;
				}else{
					//User saved, now we save the data somehow and commence the game
					PreloaderManager.SetLoginDone();
					RabbitNetwork.networkInit = true;
				}
			});
		}else{

			// Neither a saved player nor a platform account: the state becomes NOUSER so the
			// router handles first-time setup.
			RabbitNetwork.ChangeState(NETWORKSTATE.NOUSER);
			RabbitNetwork.networkInit = true;
		}
	}

	void Start() {
		
	}

	/// <summary>
	/// Toggling the widget off and on makes Unity run its OnDisable and OnEnable again, which
	/// rebuilds the level list from current data; nothing happens when no widget is in the scene.
	/// </summary>
	void RefreshLevelselect(){
		var ls = GameObject.FindObjectOfType<LevelSelectListWidget>();
		if(ls!=null){
			ls.gameObject.SetActive(false);
			ls.gameObject.SetActive(true);
		}
	}


	public bool GetNotificationSettings(){
		//How to know if games are allowed to send notifications??
		return true;

	}

	/// <summary>
	/// Hands registration to NotificationsManager.CalledRegister; cb is not invoked here, so
	/// callers get no completion through it.
	/// </summary>
	public void RegisterForNotifications(callback cb = null){
		//If the settings for notifications were never asked or in some cases declined?, ask again??
		NotificationsManager.CalledRegister();
	}

	/// <summary>
	/// Tells the server notifications are disabled. The Api coroutine invokes its callback on every
	/// path, so an empty delegate stands in when the caller passes none.
	/// </summary>
	public void UnRegisterForNotifications(callback cb = null){
		//When the player wants to turn off notifications for the game, tell server to not send notifications
		//No fb listeners needed
		//Hopefully the game auto checks if the game has notifications enalbed or not on each game startup
		if(cb != null) SaveNotificationsEnabled(false, cb);
		else {
			SaveNotificationsEnabled(false, delegate(string e, object r) {

			});
		}
	}

	public void ClearBadge(){
	}

	/// <summary>
	/// Both lifecycle handlers clear the badge when the app resumes or regains focus.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if(!paused) ClearBadge();
	}

	void OnApplicationFocus(bool focus) {
		if(focus) ClearBadge();
	}


	/// <summary>
	/// Brings the player up to date with the server in one of three ways: create the account if it
	/// was never saved there, fetch all data if that has not happened this session, or push pending
	/// offline changes. Runs as a nested coroutine, so callers can yield on it.
	/// </summary>
	public IEnumerator UpdatePlayer(){
		ClearBadge();

		if(!NetworkUser.IsPlayerSavedOnServer()){
			if(!string.IsNullOrEmpty(player.name)){
				// Waits for the create request here. When the server rejects the name,
				// ApiCreateGuestUser passes the message as both err and result, which is what
				// opens the username dialog with that message.
				yield return this.ApiCreateGuestUser(player.name, delegate(string err, object res) {
					if(!string.IsNullOrEmpty(err) && !string.IsNullOrEmpty(res as string)){
						//No name saved and router stuff
						SingletonBase<Router>.Instance.StartRouteModal("USERNAME_DIALOG", err);
					}
				}, true);
				// The login step is marked done after the create attempt, whatever its outcome.
				PreloaderManager.SetLoginDone();
			}else{
				//Nothing to save the player with
				yield break;
			}
		}else if(!player.filledDataFromServer){
			//Get all data
			yield return this.ApiGetUserData(delegate(string err, object res) {
			}, true);
			// Reached after the full fetch has finished; its result is consumed by the empty
			// callback above.
			PreloaderManager.SetLoginDone();
		}else{
			//Check sync and shit
			if(RabbitNetwork.shouldSyncOnNextOnline) {
				RabbitNetwork.shouldSyncOnNextOnline = true;
				player.SyncPlayerData();
			}
			yield break;
		}
	}

	/// <summary>
	/// Waits five seconds of real time per attempt before checking again. Both overloads share
	/// deviceTokenAmountChecked, so at most ten retries happen across them; e.g. with the token
	/// still empty, ten retries span about 50 seconds and then the checks stop.
	/// </summary>
	IEnumerator CheckDeviceTokenInSeconds(float seconds){
		yield return new WaitForSecondsRealtime(seconds);
		if(deviceTokenAmountChecked < 10) {
			deviceTokenAmountChecked++;
			CheckForDeviceTokenUpdating();
		}
	}

	IEnumerator CheckDeviceTokenInSeconds(float seconds, string token){
		yield return new WaitForSecondsRealtime(seconds);
		if(deviceTokenAmountChecked < 10) {
			deviceTokenAmountChecked++;
			CheckForDeviceTokenUpdating(token);
		}
	}

	/// <summary>
	/// Shared retry counter for both CheckDeviceTokenInSeconds overloads; it only counts up.
	/// </summary>
	int deviceTokenAmountChecked = 0;
	/// <summary>
	/// Sends the stored deviceToken only when it differs from inToken, so an unchanged token costs
	/// no request; while deviceToken is empty a retry is scheduled, carrying the same inToken.
	/// </summary>
	void CheckForDeviceTokenUpdating(string inToken){
		if(!string.IsNullOrEmpty(deviceToken)){
			if(deviceToken != inToken){
				print("calling save device token");
				SaveDeviceToken(deviceToken, delegate(string err, object result) {
					
				});
			}
		}else{
			StartCoroutine(CheckDeviceTokenInSeconds(5, inToken));
		}
	}

	/// <summary>
	/// Sends the stored deviceToken whenever one is present; otherwise a retry is scheduled five
	/// seconds later.
	/// </summary>
	void CheckForDeviceTokenUpdating() {
		//Every time remote notifications change you save the result and update task local notifications as it has changed
		if(!string.IsNullOrEmpty(deviceToken)){
			SaveDeviceToken(deviceToken, delegate(string err, object result) {
				
			});
		}else{
			StartCoroutine(CheckDeviceTokenInSeconds(5));
		}
	}

	void CheckForAppleIdUpdating() {
		//Check if an apple user has logged in and sends the id to the server when the player is logged in
		if(gameCenterLoggedIn){
		}
	}

	/// <summary>
	/// Re-sends the current Facebook id when a session exists; ApiSaveFacebookId may then start a
	/// merge if that id belongs to another account.
	/// </summary>
	void CheckForFacebookIdUpdating() {
		//Check if a facebook user has logged in and sends the id to the server when the player is logged in
		if(facebookLoggedIn){
			SaveFacebookId(SA.Common.Pattern.Singleton<SPFacebook>.Instance.UserId, delegate(string err, object result) {
				
			});
		}
	}

	/// <summary>
	/// Saves friends only after Facebook login and the friend load have both completed; otherwise
	/// the caller is answered with an error at once.
	/// </summary>
	public void SetUpFacebookFriends(callback cb){
		if(facebookLoggedIn && facebookFriendsLoaded){
			SetUpFacebookFriends(SA.Common.Pattern.Singleton<SPFacebook>.Instance.friendsIds.ToArray(), cb);	
		}else{
			cb("Facebook not logged in or friends not yet loaded");
		}
	}

	/// <summary>
	/// JsonUtility cannot serialize a bare array, so the ids are wrapped in an object; the request
	/// body becomes {"ids":[...]}.
	/// </summary>
	[Serializable]
	class NetworkFriendsHolder {
		public string[] ids;
		
		public NetworkFriendsHolder () {}

		public override string ToString ()
		{
			return JsonUtility.ToJson(this);
		}
	}

	public void SetUpFacebookFriends(string[] friendIds, callback cb){
		StartCoroutine(this.ApiSetUpFacebookFriends(friendIds, cb));
	}

	/// <summary>
	/// PUTs the friend ids for this user. On success facebookFriendsUpdated is set, the reply is
	/// merged into player, and cb receives the updated player.
	/// </summary>
	public IEnumerator ApiSetUpFacebookFriends(string[] friendIds, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkFriendsHolder holder = new NetworkFriendsHolder();
			holder.ids = friendIds;
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/friend/facebook"), holder.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				Debug.Log("Saved friends to server");
				facebookFriendsUpdated = true;
				// The reply is read as user fields and merged into player in place.
				JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
				cb(null, player);
			}
		}else{
			print("Game is offline");
			cb("Game offline");
		}
	}

	public void SaveAppleId(string appleId, callback cb){
		StartCoroutine(this.ApiSaveAppleId(appleId, cb));
	}
	/// <summary>
	/// Offers a Game Center id to the server for this account. The reply is read as a sync check
	/// first: an empty info means the id was accepted and the reply is merged into player; a
	/// non-empty info means the id is tied to another account.
	/// </summary>
	public IEnumerator ApiSaveAppleId(string appleId, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser ();
			user.appleId = appleId;
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/try/apple"), user.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				//UsernameSet
				NetworkSyncCheck syncCheck = JsonUtility.FromJson<NetworkSyncCheck>(www.downloadHandler.text);
				if(!string.IsNullOrEmpty(syncCheck.info)){
					//Needs merge!
					print(syncCheck.info);
					// A different otherAuthToken means the id belongs to another user, and the two
					// accounts are merged; an equal token means it is already this account.
					if(syncCheck.otherAuthToken != player.authToken){
						yield return this.ApiRequestMerge(syncCheck, cb);
					}
					yield break;
				}else{
					JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
				}
			}
			cb(null, player);
		}else{
			cb("Game offline");
		}
	}

	public void SaveFacebookId(string facebookId, callback cb){
		StartCoroutine(this.ApiSaveFacebookId(facebookId, cb));
	}

	/// <summary>
	/// Same flow as ApiSaveAppleId for a Facebook id: accepted ids update player, ids tied to
	/// another account trigger ApiRequestMerge.
	/// </summary>
	public IEnumerator ApiSaveFacebookId(string facebookId, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser ();
			user.facebookId = facebookId;
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/try/facebook"), user.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				//UsernameSet
				NetworkSyncCheck syncCheck = JsonUtility.FromJson<NetworkSyncCheck>(www.downloadHandler.text);
				if(!string.IsNullOrEmpty(syncCheck.info)){
					//Needs merge!
					print(syncCheck.info);
					if(syncCheck.otherAuthToken != player.authToken){
						yield return this.ApiRequestMerge(syncCheck, cb);
					}
					yield break;
				}else{
					JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
				}
			}
			cb(null, player);
		}else{
			cb("Game offline");
		}
	}

	/// <summary>
	/// Merges another account into this one. A fade-in is shown while waiting, and the matching
	/// fade-out is sent on both the success and the failure path so the transition always closes;
	/// the offline branch sends neither.
	/// </summary>
	public IEnumerator ApiRequestMerge(NetworkSyncCheck check, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			// The other account's token comes first in the path and the current player's token
			// second.
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/user/" + check.otherAuthToken + "/merge/" + player.authToken + "/user"));
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn, new SyncTransitionParam(true)));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
				// After the merge reply has overwritten player, including its authToken, the full
				// user data is fetched with that token before saving locally.
				yield return this.ApiGetUserData(cb);
				player.SaveAsPlayer();
				SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut, new SyncTransitionParam(false)));
				yield break;
			}
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut, new SyncTransitionParam(false)));
		}else{
			cb("Game offline");
		}
	}

	/// <summary>
	/// Turns raw token bytes into an uppercase hex string: BitConverter gives "0A-1B-FF" for bytes
	/// 0x0A, 0x1B, 0xFF and removing the dashes yields "0A1BFF".
	/// </summary>
	string GenerateDeviceTokenFromByteArray(byte[] token){
		return System.BitConverter.ToString(token).Replace("-", string.Empty);
	}

	/// <summary>
	/// Rejects an empty token before any coroutine starts. The parameter shadows the deviceToken
	/// field, so the value passed in is the one sent.
	/// </summary>
	public void SaveDeviceToken(string deviceToken, callback cb){
		if(string.IsNullOrEmpty(deviceToken)){
			cb("device token is empty");
		}else{
			StartCoroutine(this.ApiSaveDeviceToken(deviceToken, cb));
		}
	}

	public IEnumerator ApiSaveDeviceToken(string deviceToken, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser ();
			user.deviceToken = deviceToken;
			print("Saving device token!: " + deviceToken);
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/devicetoken"), user.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				//Tell notification center to save this string
				JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
				cb(null, player);
			}
		}else{
			cb("Game offline");
		}
	}

	public void SaveNotificationsEnabled(bool notificationState, callback cb){
		StartCoroutine(this.ApiSaveNotificationsEnabled(notificationState, cb));
	}

	/// <summary>
	/// PUTs the notification flag for this user and merges the reply into player.
	/// </summary>
	public IEnumerator ApiSaveNotificationsEnabled(bool notificationState, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser ();
			user.notificationsEnabled = notificationState;
			print("Saving notification state!: " + notificationState);
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/notifications"), user.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
				// The local notification state is taken from the server's reply, not from the
				// requested value.
				Data.SetNotificationsState(player.notificationsEnabled);
				cb(null, player);
			}
		}else{
			cb("Game offline");
		}
	}

	public void AddFeedbackUser(NetworkFeedbackUserInfo info, callback cb) {
		StartCoroutine(ApiAddFeedbackUser(info, cb));
	}

	/// <summary>
	/// Sends feedback info about the user; on success cb receives true rather than the player.
	/// </summary>
	public IEnumerator ApiAddFeedbackUser(NetworkFeedbackUserInfo info, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/info"), info.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkFeedbackUserInfo levels = JsonUtility.FromJson<NetworkFeedbackUserInfo>(www.downloadHandler.text);
				cb(null, true);
			}
		}else{
			cb("Game offline");
		}
	}

	public void AddFeedbackLevel(NetworkFeedbackLevelInfo info, callback cb) {
		StartCoroutine(ApiAddFeedbackLevel(info, cb));
	}

	/// <summary>
	/// Sends feedback info about a level; on success cb receives true.
	/// </summary>
	public IEnumerator ApiAddFeedbackLevel(NetworkFeedbackLevelInfo info, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/info/level"), info.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkFeedbackUserInfo levels = JsonUtility.FromJson<NetworkFeedbackUserInfo>(www.downloadHandler.text);
				cb(null, true);
			}
		}else{
			cb("Game offline");
		}
	}

	public void CreateGuestUser(string name, callback cb) {
		StartCoroutine(this.ApiCreateGuestUser(name, cb));
	}

	/// <summary>
	/// Creates a server account for name. On success the server's user replaces player, is saved
	/// locally and its name is registered with ZenririoNetworkManager. fromUserData marks the data
	/// as filled, as when ApiGetUserData or UpdatePlayer call it.
	/// </summary>
	public IEnumerator ApiCreateGuestUser(string name, callback cb, bool fromUserData = false) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser (name);
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/create/user"), user.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn, new LoginTransitionParam(true)));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				//UsernameSet
				NetworkUserMessage msg = JsonUtility.FromJson<NetworkUserMessage>(www.downloadHandler.text);
				// A name rejected by the server passes the message as both err and result, which
				// UpdatePlayer uses to open the username dialog, and the fade-in is closed.
				if(msg.err) {
					print(msg.msg);
					cb(msg.msg, msg.msg);
					SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut, new LoginTransitionParam(false)));
					yield break;
				}
				// The whole reply becomes the new player object, replacing the reference that
				// other code may hold.
				user = JsonUtility.FromJson<NetworkUser>(www.downloadHandler.text);
				player = user;
				player.SaveAsPlayer();
				ZenririoNetworkManager.Instance.Register(player.name);
				if(fromUserData) player.filledDataFromServer = true; //Mark data as filled
				print("Saved player");
				//Set this users apple or fb id if available (if merge needed like changing device or something)
				if(string.IsNullOrEmpty(player.appleId)) CheckForAppleIdUpdating();
				if(string.IsNullOrEmpty(player.facebookId)) CheckForFacebookIdUpdating();
				RabbitNetwork.ChangeState(NETWORKSTATE.LOGGEDIN);
				SetUserData(delegate(string e, object r) {
					print("Sent user analytics data");
				});
				cb(null, player);
			}else{
				// When CheckForFail reports a failure, the name is kept locally with
				// SaveAsNotLoggedInPlayer and the state becomes LOCALLOGGEDIN, the same as in the
				// offline branch below.
				player = new NetworkUser (name);
				player.SaveAsNotLoggedInPlayer();
				RabbitNetwork.ChangeState(NETWORKSTATE.LOCALLOGGEDIN);
				cb("Game offline");
			}
		}else{
			player = new NetworkUser (name);
			player.SaveAsNotLoggedInPlayer();
			RabbitNetwork.ChangeState(NETWORKSTATE.LOCALLOGGEDIN);
			cb("Game offline");
		}
	}

	public void LoginAndGetUserDataApple(callback cb) {
		StartCoroutine(this.ApiLoginAndGetUserDataApple(cb));
	}

	public IEnumerator ApiLoginAndGetUserDataApple(callback cb) {
		yield return null;
	}

	public void LoginAndGetUserDataFacebook(callback cb) {
		StartCoroutine(this.ApiLoginAndGetUserDataFacebook(cb));
	}

	/// <summary>
	/// Looks up a server account by the current Facebook user id. This request is sent without
	/// awaiting CCheckServer, so RabbitNetwork.isOnline is not consulted; network failure is
	/// reported through CheckForFail.
	/// </summary>
	public IEnumerator ApiLoginAndGetUserDataFacebook(callback cb) {
		//Get user data and then get rank data and the return with the userdata, also save that userdata down
		UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/user/facebook/" + SA.Common.Pattern.Singleton<SPFacebook>.Instance .UserId));
		yield return www.Send();
		if(!CheckForFail(www, cb)){
			messageCheck = JsonUtility.FromJson<NetworkMessage>(www.downloadHandler.text);
			// The server answers an unknown id with an error field instead of an error status, so
			// the body is checked for that field first.
			if(!string.IsNullOrEmpty(messageCheck.error)){
				//Error
				cb("User does not exist");
			}else{
				// A found account replaces player, is saved locally and is flagged as filled from
				// the server.
				player = JsonUtility.FromJson<NetworkUser>(www.downloadHandler.text);
				player.SaveAsPlayer();
				player.filledDataFromServer = true;
				RabbitNetwork.ChangeState(NETWORKSTATE.LOGGEDIN);
				cb(null, player);
			}
		}
	}

	public void GetUserData(callback cb, bool updateFilledData = true) {
		StartCoroutine(this.ApiGetUserData(cb, updateFilledData));
	}

	/// <summary>
	/// Fetches the full user by authToken and merges it into the existing player object.
	/// updateFilledData = false refreshes the fields without marking the data as filled.
	/// </summary>
	public IEnumerator ApiGetUserData(callback cb, bool updateFilledData = true) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/user/" + player.authToken));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				messageCheck = JsonUtility.FromJson<NetworkMessage>(www.downloadHandler.text);
				// Only the exact "No user found" error leads to creating the account, using the
				// current player name and marking the data as filled.
				if(!string.IsNullOrEmpty(messageCheck.error) && messageCheck.error == "No user found"){
					//Create user?
					yield return this.ApiCreateGuestUser(player.name, cb, true);
				}else{
					// The name is captured before the merge so a server-side rename can be
					// detected.
					string name = player.name;

					//Save data locally
					JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
					if(updateFilledData) player.filledDataFromServer = true;
					// Saved locally only when a non-empty local name differs from the server's,
					// e.g. local "Bob" and server "Bobby"; an empty local name or an unchanged
					// name skips the save.
					if(!string.IsNullOrEmpty(name) && name != player.name) player.SaveAsPlayer();

					//Set this users apple or fb id if available (if merge needed like changing device or something)
					if(string.IsNullOrEmpty(player.appleId)) CheckForAppleIdUpdating();
					if(string.IsNullOrEmpty(player.facebookId)) CheckForFacebookIdUpdating();

					// Local notification state mirrors the server's flag after each full fetch.
					Data.SetNotificationsState(player.notificationsEnabled);

					RabbitNetwork.ChangeState(NETWORKSTATE.LOGGEDIN);
					print("Got user data");
					cb(null, player);
				}
			}
		}else{
			cb("Game offline");
		}
	}

	public void GetAllUserRankData(int count, callback cb){
		StartCoroutine(this.ApiGetAllUserRankData(count, cb));
	}

	/// <summary>
	/// Fetches combined rank data for up to count entries and stores the friends-plus-world result
	/// in allRankings and OfflineData.
	/// </summary>
	public IEnumerator ApiGetAllUserRankData(int count, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/combined/" + player.authToken + "/ranks/" + count));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkAllRankings ar = new NetworkAllRankings();
				ar = JsonUtility.FromJson<NetworkAllRankings>(www.downloadHandler.text);
				if(ar != null){
					//The data was saved to offline data when getting it from the rankings,
					//Now we save the friends+world rankings to file
					allRankings = ar.GetCombinedRankings(player.id);
					OfflineData.SetCombinedRankings(allRankings);
					cb(null, "done");
				}else{
					cb("Rankings is null");
				}
			}
		}else{
			cb("Game offline");
		}
		// Reached on success, failure and offline alike, so the preloader's rankings step
		// completes on every outcome.
		PreloaderManager.SetRankingsDone();
	}

	//GET USER RANKINGS BY DATA TYPE
	//GetUserRankDataByReplayType
	public void GetUserRankDataByReplayType(callback cb) {
		// Dispatches on the stored Data.replayType; any other value starts no request and does not
		// invoke cb.
		switch(Data.replayType){
			case HighscoreType.friends:
				GetUserRankDataFriends(cb);
			break;
			case HighscoreType.region:
				GetUserRankDataRegion(cb);
			break;
			case HighscoreType.world:
				GetUserRankData(cb);
			break;
		}
	}

	//GET USER RANKINGS FOR ALL LEVELS
	public void GetUserRankData(callback cb){
		StartCoroutine(this.ApiGetUserRankData(cb));
	}

	/// <summary>
	/// World ranks are keyed by player.id; the friends variant uses authToken and the region
	/// variant adds the escaped country.
	/// </summary>
	public IEnumerator ApiGetUserRankData(callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/" + player.id + "/ranks"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				rankings = JsonUtility.FromJson<NetworkRankings>(www.downloadHandler.text);
				cb(null, rankings);
			}
		}else{
			cb("Game offline");
		}
	}
	//GET USER RANKINGS FOR ALL LEVELS Friends
	public void GetUserRankDataFriends(callback cb){
		StartCoroutine(this.ApiGetUserRankDataFriends(cb));
	}

	public IEnumerator ApiGetUserRankDataFriends(callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/friends/" + player.authToken + "/ranks"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				rankings = JsonUtility.FromJson<NetworkRankings>(www.downloadHandler.text);
				cb(null, rankings);
			}
		}else{
			cb("Game offline");
		}
	}
	//GET USER RANKINGS FOR ALL LEVELS Regions
	public void GetUserRankDataRegion(callback cb){
		StartCoroutine(this.ApiGetUserRankDataRegion(cb));
	}

	public IEnumerator ApiGetUserRankDataRegion(callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/region/" + WWW.EscapeURL(player.country) + "/" + player.id + "/ranks"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				rankings = JsonUtility.FromJson<NetworkRankings>(www.downloadHandler.text);
				cb(null, rankings);
			}
		}else{
			cb("Game offline");
		}
	}

	//GET RANKINGS INFO FOR SPECIFIC LEVEL
	public void GetUserRankLevelData(string levelName, int around, callback cb, int count = -1){
		StartCoroutine(this.ApiGetUserRankLevelData(levelName, around, cb, count));
	}

	/// <summary>
	/// Fetches ranks around the player for one level and writes them to both offline stores as
	/// world data. count = -1 leaves the count segment out: around 3 with count 10 gives
	/// "/rank/3/10/&lt;level&gt;", and around 3 with count -1 gives "/rank/3/&lt;level&gt;".
	/// </summary>
	public IEnumerator ApiGetUserRankLevelData(string levelName, int around, callback cb, int count = -1){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www;
			if(count != -1){
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/" + player.id  + "/rank/" + around + "/" + count + "/" + WWW.EscapeURL(levelName)));
			}else{
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/" + player.id + "/rank/" + around + "/" + WWW.EscapeURL(levelName)));
			}
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkRankings rankings = JsonUtility.FromJson<NetworkRankings>(www.downloadHandler.text);
				// Both offline stores are updated before cb is told "done"; callers read the data
				// back from OfflineData rather than from the callback.
				OfflineData.UpdateCombinedRankingsLevel(rankings, levelName, HighscoreType.world, player.id);
				OfflineData.UpdateOfflineRankingLevel(rankings, levelName, HighscoreType.world, player);
				cb(null, "done");
			}
		}else{
			cb("Game offline");
		}
	}
	//GET RANKINGS INFO FOR SPECIFIC LEVEL REGION
	public void GetUserRankLevelDataRegion(string levelName, int around, callback cb, int count = -1){
		StartCoroutine(this.ApiGetUserRankLevelDataRegion(levelName, around, cb, count));
	}

	/// <summary>
	/// Region variant: same count rule, with the escaped country in the path, and results stored as
	/// region data.
	/// </summary>
	public IEnumerator ApiGetUserRankLevelDataRegion(string levelName, int around, callback cb, int count = -1){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www;
			if(count != -1){
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/region/" + WWW.EscapeURL(player.country) + "/" + player.id  + "/rank/" + around + "/" + count + "/" + WWW.EscapeURL(levelName)));
			}else{
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/region/" + WWW.EscapeURL(player.country) + "/" + player.id + "/rank/" + around + "/" + WWW.EscapeURL(levelName)));
			}
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkRankings rankings = JsonUtility.FromJson<NetworkRankings>(www.downloadHandler.text);
				OfflineData.UpdateCombinedRankingsLevel(rankings, levelName, HighscoreType.region, player.id);
				OfflineData.UpdateOfflineRankingLevel(rankings, levelName, HighscoreType.region, player);
				cb(null, "done");
			}
		}else{
			cb("Game offline");
		}
	}
	//GET RANKINGS INFO FOR SPECIFIC LEVEL FRIENDS
	public void GetUserRankLevelDataFriends(string levelName, int around, callback cb, int count = -1){
		StartCoroutine(this.ApiGetUserRankLevelDataFriends(levelName, around, cb, count));
	}

	/// <summary>
	/// Friends variant: keyed by authToken instead of id, with results stored as friends data.
	/// </summary>
	public IEnumerator ApiGetUserRankLevelDataFriends(string levelName, int around, callback cb, int count = -1){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www;
			if(count != -1){
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/friends/" + player.authToken  + "/rank/" + around + "/" + count + "/" + WWW.EscapeURL(levelName)));
			}else{
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/friends/" + player.authToken + "/rank/" + around + "/" + WWW.EscapeURL(levelName)));
			}
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkRankings rankings = JsonUtility.FromJson<NetworkRankings>(www.downloadHandler.text);
				OfflineData.UpdateCombinedRankingsLevel(rankings, levelName, HighscoreType.friends, player.id);
				OfflineData.UpdateOfflineRankingLevel(rankings, levelName, HighscoreType.friends, player);
				cb(null, "done");
			}
		}else{
			cb("Game offline");
		}
	}


	public void GetDiamondData(callback cb) {
		StartCoroutine(this.ApiGetDiamondData(cb));
	}

	/// <summary>
	/// Fetches the diamond count and merges it into player; cb receives the updated player.
	/// </summary>
	public IEnumerator ApiGetDiamondData(callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			//Diamonds frst
			UnityWebRequest wwwDiamonds = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/diamonds/get"));
			yield return wwwDiamonds.Send();
			if(!CheckForFail(wwwDiamonds, cb)){
				JsonUtility.FromJsonOverwrite(wwwDiamonds.downloadHandler.text, player);
				cb(null, player);
			}
		}else{
			cb("Game offline");
		}
	}
	//SAVE USER DIAMONDS
	public void SaveDiamondData(int diamonds, callback cb){
		StartCoroutine(this.ApiSaveDiamondData(diamonds, cb));
	}

	public IEnumerator ApiSaveDiamondData(int diamonds, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUserDiamond user = new NetworkUserDiamond ();
			user.diamonds = diamonds;
			// set = true accompanies the value, so the diamond count is sent as a value to store.
			user.set = true;
			UnityWebRequest wwwDiamonds = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/diamonds"), user.ToString());
			wwwDiamonds.SetRequestHeader("Content-Type", "application/json");
			yield return wwwDiamonds.Send();
			if(!CheckForFail(wwwDiamonds, cb)){
				print("Saved diamonds to server");
				JsonUtility.FromJsonOverwrite(wwwDiamonds.downloadHandler.text, player);
				cb(null, player);
			}
		}else{
			// An offline save is only flagged for the next sync; the value itself is not queued
			// here.
			RabbitNetwork.shouldSyncOnNextOnline = true;
			cb("Game offline");
		}
	}

	public void SaveCurrencyData(int coins, callback cb){
		StartCoroutine(this.ApiSaveCurrencyData(coins, cb));
	}

	/// <summary>
	/// Saves coins to the server. When coins is 0 no request is sent, yet cb still receives player
	/// as a success.
	/// </summary>
	public IEnumerator ApiSaveCurrencyData(int coins, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser ();
			user.coins = coins;
			UnityWebRequest wwwCoins = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/coins"), user.ToString());
			wwwCoins.SetRequestHeader("Content-Type", "application/json");
			if(coins != 0) {
				yield return wwwCoins.Send();
				if(!CheckForFail(wwwCoins, cb)){
					JsonUtility.FromJsonOverwrite(wwwCoins.downloadHandler.text, player);
				}
			}
			yield return null;
			cb(null, player);
		}else{
			RabbitNetwork.shouldSyncOnNextOnline = true;
			cb("Game offline");
		}
	}

	public void UnlockSkin(int skinId, callback cb){
		StartCoroutine(this.ApiUnlockSkin(skinId, cb));
	}

	/// <summary>
	/// Unlocks skinId on the server and merges the reply into player; cb receives the string
	/// "unlocked" rather than the player.
	/// </summary>
	public IEnumerator ApiUnlockSkin(int skinId, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUserSkin skin = new NetworkUserSkin();
			skin.skinId = skinId;
			UnityWebRequest skinRequest = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/skin/unlock"), skin.ToString());
			skinRequest.SetRequestHeader("Content-Type", "application/json");
			yield return skinRequest.Send();
			if(!CheckForFail(skinRequest, cb)){
				JsonUtility.FromJsonOverwrite(skinRequest.downloadHandler.text, player);
				cb(null, "unlocked");
			}
		}else{
			RabbitNetwork.shouldSyncOnNextOnline = true;
			cb("Game offline");
		}
	}

	//SAVE USER SELECTED SKIN ID
	public void SaveSkinID(int selectedSkinID, callback cb){
		StartCoroutine(this.ApiSkinSelectData(selectedSkinID, cb));
	}

	/// <summary>
	/// Saves the selected skin id and merges the reply into player.
	/// </summary>
	public IEnumerator ApiSkinSelectData(int selectedSkinID, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser ();
			user.skinId = selectedSkinID;
			UnityWebRequest skinRequest = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/skin"), user.ToString());
			skinRequest.SetRequestHeader("Content-Type", "application/json");
			yield return skinRequest.Send();
			if(!CheckForFail(skinRequest, cb)){
				JsonUtility.FromJsonOverwrite(skinRequest.downloadHandler.text, player);
				cb(null, player);
			}
		}else{
			RabbitNetwork.shouldSyncOnNextOnline = true;
			cb("Game offline");
		}
	}

	//GET RANDOM SCORES
	public void GetRandomGames(string levelName, int count, callback cb) {
		StartCoroutine(this.ApiGetRandomGames(levelName, count, cb));
	}

	/// <summary>
	/// Fetches count games for a level; an empty list is reported as the error "No games found".
	/// </summary>
	public IEnumerator ApiGetRandomGames(string levelName, int count, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/" + player.id  + "/level/" + count + "/" + WWW.EscapeURL(levelName)));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkLevels levels = JsonUtility.FromJson<NetworkLevels>(www.downloadHandler.text);
				if(levels.Levels.Length > 0) {
					cb(null, levels);
				}else{
					cb("No games found");
				}
			}
		}else{
			cb("Game offline");
		}
	}

	//GET GLOBAL LEADERBOARD TIME REMAINING
	public void GetRemainingTime(callback cb) {
		StartCoroutine(this.ApiGetRemainingTime(cb));
	}

	/// <summary>
	/// Matches a reply shaped like {"remaining": n}; JsonUtility needs a serializable class to read
	/// even a single field.
	/// </summary>
	[Serializable]
	class RemainingTimeTemp{
		public float remaining;
	}

	public IEnumerator ApiGetRemainingTime(callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/globallisttimeremaining"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				RemainingTimeTemp remaining = JsonUtility.FromJson<RemainingTimeTemp>(www.downloadHandler.text);
				print(remaining.remaining);
				// The float is boxed into the object result, so callers must unbox it as float.
				cb(null,remaining.remaining);
			}
		}else{
			cb("Game offline");
		}
	}

	//GET HIGHSCORES
	public void GetHighscoresByReplayType(HighscoreType type, int count, int around, callback cb){
		print(type);
		// Any HighscoreType other than world, friends or region starts no request and does not
		// invoke cb.
		switch(type){
			case HighscoreType.world:
			GetHighscores(count, around, cb);
			break;
			case HighscoreType.friends:
			GetHighscoresFriends(count, around, cb);
			break;
			case HighscoreType.region:
			GetHighscoresRegion(count, around, cb);
			break;
		}
	}
	//GET HIGHSCORES World
	public void GetHighscores(int count, int around, callback cb) {
		StartCoroutine(this.ApiGetHighscores(count, around, cb));
	}

	/// <summary>
	/// Global list around the player; note that around comes before count in the path.
	/// </summary>
	public IEnumerator ApiGetHighscores(int count, int around, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/list/" + player.authToken + "/global/" + around + "/" + count));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkHighscoreList list = JsonUtility.FromJson<NetworkHighscoreList>(www.downloadHandler.text);
				cb(null, list);
			}
		}else{
			cb("Game offline");
		}
	}

	//GET HIGHSCORES Friends
	public void GetHighscoresFriends(int count, int around, callback cb) {
		StartCoroutine(this.ApiGetHighscoresFriends(count, around, cb));
	}

	/// <summary>
	/// Friends list variant, with the same around-then-count order.
	/// </summary>
	public IEnumerator ApiGetHighscoresFriends(int count, int around, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/list/" + player.authToken + "/global/friends/" + around + "/" + count));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkHighscoreList list = JsonUtility.FromJson<NetworkHighscoreList>(www.downloadHandler.text);
				cb(null, list);
			}
		}else{
			cb("Game offline");
		}
	}

	//GET HIGHSCORES Regions
	public void GetHighscoresRegion(int count, int around, callback cb) {
		StartCoroutine(this.ApiGetHighscoresRegion(count, around, cb));
	}

	/// <summary>
	/// Region list variant, with the escaped country between the token and "global".
	/// </summary>
	public IEnumerator ApiGetHighscoresRegion(int count, int around, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/list/" + player.authToken + "/" + WWW.EscapeURL(player.country) + "/global/" + around + "/" + count));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkHighscoreList list = JsonUtility.FromJson<NetworkHighscoreList>(www.downloadHandler.text);
				cb(null, list);
			}
		}else{
			cb("Game offline");
		}
	}

	//GET UserHIGHSCORES BY REPLAYTYPE
	public void GetUserHighscoresByReplayType(HighscoreType type, callback cb){
		
		print(type);
		// Same dispatch for the player's own rank row; other types start nothing and leave cb
		// uncalled.
		switch(type){
			case HighscoreType.world:
			GetUserHighscores(cb);
			break;
			case HighscoreType.friends:
			GetUserHighscoresFriends(cb);
			break;
			case HighscoreType.region:
			GetUserHighscoresRegion(cb);
			break;
		}
	}
	//GET HIGHSCORES for User WORLD
	public void GetUserHighscores(callback cb) {
		StartCoroutine(this.ApiGetUserHighscores(cb));
	}

	/// <summary>
	/// Returns the player's own world rank row.
	/// </summary>
	public IEnumerator ApiGetUserHighscores(callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/rank/" + player.authToken + "/global"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkHighscoreRow rank = JsonUtility.FromJson<NetworkHighscoreRow>(www.downloadHandler.text);
				cb(null, rank);
			}
		}else{
			cb("Game offline");
		}
	}

	//GET HIGHSCORES for User Friends
	public void GetUserHighscoresFriends(callback cb) {
		StartCoroutine(this.ApiGetUserHighscoresFriends(cb));
	}

	public IEnumerator ApiGetUserHighscoresFriends(callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/rank/" + player.authToken + "/global/friends"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkHighscoreRow rank = JsonUtility.FromJson<NetworkHighscoreRow>(www.downloadHandler.text);
				cb(null, rank);
			}
		}else{
			cb("Game offline");
		}
	}
	//GET HIGHSCORES for User Region
	public void GetUserHighscoresRegion(callback cb) {
		StartCoroutine(this.ApiGetUserHighscoresRegion(cb));
	}

	public IEnumerator ApiGetUserHighscoresRegion(callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/rank/" + player.authToken + "/" + WWW.EscapeURL(player.country) + "/global"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkHighscoreRow rank = JsonUtility.FromJson<NetworkHighscoreRow>(www.downloadHandler.text);
				cb(null, rank);
			}
		}else{
			cb("Game offline");
		}
	}

	//GET BESTGAMES by replay type
	public void GetBestGamesByReplayType(string levelName, int count, callback cb, bool withPlayer = false){
		// An empty level name fails at once, before any coroutine starts.
		if(string.IsNullOrEmpty(levelName)){
			Debug.LogError("There is no level name!");
			cb("No games found, level name is missing");
			return;
		}
		print(Data.replayType);
		// Only logs Data.replayType; the request is always the world best games.
		GetBestGames(levelName, count, cb, withPlayer);
	}

	//GET BESTGAMES for Friends
	public void GetBestGamesFriends(string levelName, int count, callback cb, bool withPlayer = false) {
		StartCoroutine(this.ApiGetBestGamesFriends(levelName, count, cb, withPlayer));
	}

	/// <summary>
	/// withPlayer picks between two server routes: true uses the route without the player id
	/// prefix, false uses the id-prefixed one. Non-empty results are saved to file before cb, and
	/// failures pass levelName as result so the caller knows which level failed.
	/// </summary>
	public IEnumerator ApiGetBestGamesFriends(string levelName, int count, callback cb, bool withPlayer) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www;
			if(withPlayer){
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/level/best/friends/" + player.authToken + "/" + count + "/" + WWW.EscapeURL(levelName)));
			}else{
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/" + player.id  + "/level/best/friends/" + player.authToken + "/" + count + "/" + WWW.EscapeURL(levelName)));
			}
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkLevels levels = JsonUtility.FromJson<NetworkLevels>(www.downloadHandler.text);
				print(levels.Levels.Length);
				if(levels.Levels.Length > 0) {
					OfflineData.SaveBestGamesToFile(levelName, levels, player);
					cb(null, levels);
				}else{
					cb("No games found", levelName);
				}
			}
		}else{
			cb("Game offline", levelName);
		}
	}

	//GET BESTGAMES for Region
	public void GetBestGamesRegion(string levelName, int count, callback cb, bool withPlayer = false) {
		StartCoroutine(this.ApiGetBestGamesRegion(levelName, count, cb, withPlayer));
	}

	/// <summary>
	/// Region variant of the best-games request, with the escaped country in both routes.
	/// </summary>
	public IEnumerator ApiGetBestGamesRegion(string levelName, int count, callback cb, bool withPlayer) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www;
			if(withPlayer){
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/level/best/region/" + WWW.EscapeURL(player.country) + "/" + count + "/" + WWW.EscapeURL(levelName)));
			}else{
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/" + player.id  + "/level/best/region/" + WWW.EscapeURL(player.country) + "/" + count + "/" + WWW.EscapeURL(levelName)));
			}
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkLevels levels = JsonUtility.FromJson<NetworkLevels>(www.downloadHandler.text);
				if(levels.Levels.Length > 0) {
					OfflineData.SaveBestGamesToFile(levelName, levels, player);
					cb(null, levels);
				}else{
					cb("No games found", levelName);
				}
			}
		}else{
			cb("Game offline", levelName);
		}
	}

	//GET BESTGAMES for world
	public void GetBestGames(string levelName, int count, callback cb, bool withPlayer = false) {
		StartCoroutine(this.ApiGetBestGames(levelName, count, cb, withPlayer));
	}

	/// <summary>
	/// World variant; the same withPlayer route choice, save-to-file step and levelName-on-failure
	/// rule apply.
	/// </summary>
	public IEnumerator ApiGetBestGames(string levelName, int count, callback cb, bool withPlayer) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www;
			if(withPlayer){
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/level/best/" + count + "/" + WWW.EscapeURL(levelName)));
			}else{
				www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/" + player.id  + "/level/best/" + count + "/" + WWW.EscapeURL(levelName)));
			}
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkLevels levels = JsonUtility.FromJson<NetworkLevels>(www.downloadHandler.text);
				if(levels.Levels.Length > 0) {
					OfflineData.SaveBestGamesToFile(levelName, levels, player);
					cb(null, levels);
				}else{
					cb("No games found", levelName);
				}
			}
		}else{
			cb("Game offline", levelName);
		}
	}

	/// <summary>
	/// Reads bundled replays from a Resources text asset at "OfflineReplays/&lt;escaped level
	/// name&gt;", without touching the network. A missing asset and an empty list both report "No
	/// games found".
	/// </summary>
	public void GetBestGamesFromFile(string levelName, callback cb) {
		string filename = "OfflineReplays/" + WWW.EscapeURL(levelName);

		TextAsset jsonset =  Resources.Load(filename) as TextAsset;
	    if(jsonset != null) {
	    	NetworkLevels levels = JsonUtility.FromJson<NetworkLevels>(jsonset.text);
	    	if(levels.Levels.Length > 0){
	    		cb(null, levels);
	    	}else{
	    		cb("No games found", null);
	    	}
	    }else{
	    	cb("No games found");
	    }
	}

	//GET BESTGAMES_JSON
	public void GetBestGamesJSON(string levelName, int count, callback cb) {
		StartCoroutine(this.ApiGetBestGamesJSON(levelName, count, cb));
	}

	/// <summary>
	/// Returns the raw JSON text unparsed. It skips CCheckServer and CheckForFail, so a failure
	/// here does not change online status, and only isNetworkError counts as an error.
	/// </summary>
	public IEnumerator ApiGetBestGamesJSON(string levelName, int count, callback cb) {
		UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL("/api/level/best/" + count + "/" + WWW.EscapeURL(levelName)));
		yield return www.Send();
		if(www.isNetworkError) {
			//Something went wrong
			Debug.LogError(www.error);
			cb(www.error);
		}else{
			cb(null, www.downloadHandler.text);
		}
	}

	//Name change
	public void CanChangeName(callback cb){
		StartCoroutine(this.ApiCanChangeName(cb));
	}

	/// <summary>
	/// Asks whether the name may be changed and passes the parsed NetworkCanChangeUsername as
	/// result.
	/// </summary>
	public IEnumerator ApiCanChangeName(callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Get(RabbitNetwork.GenerateURL ("/api/user/name/" + player.authToken + "/canchange"));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				NetworkCanChangeUsername msg = JsonUtility.FromJson<NetworkCanChangeUsername>(www.downloadHandler.text);
				cb(null, msg);
			}
		}else{
			cb("Game offline");
		}
	}

	public void ChangeName(string name, callback cb){
		StartCoroutine(this.ApiChangeName(name, cb));
	}

	/// <summary>
	/// Renames the player. A fade-in covers the request and a fade-out is sent on each online path:
	/// after a rejected name, after success, and after a transport failure.
	/// </summary>
	public IEnumerator ApiChangeName(string name, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			NetworkUser user = new NetworkUser ();
			user.name = name;
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/name/" + player.authToken), user.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeIn, new SyncTransitionParam(true)));
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				//Custom check for name thing(cant be empty)
				NetworkUserMessage msg = JsonUtility.FromJson<NetworkUserMessage>(www.downloadHandler.text);
				// The server rejects a name through a message flag rather than an HTTP error, and
				// the message is passed as both err and result.
				if(msg.err) {
					print(msg.msg);
					cb(msg.msg, msg.msg);
					SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut, new SyncTransitionParam(false)));
					yield break;
				}
				//if name all good
				JsonUtility.FromJsonOverwrite(www.downloadHandler.text, player);
				player.SaveAsPlayer();
				cb(null, player);
			}
			SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut, new SyncTransitionParam(false)));
		}else{
			cb("Game offline");
		}
	}

	public void CreateGame(NetworkLevelBase game, callback cb) {
		StartCoroutine(this.ApiCreateGame(game, cb));
	}

	/// <summary>
	/// Uploads a finished game. The reply overwrites the passed game object, is added to or
	/// replaces the player's stored level, and the level's combined rankings are marked as needing
	/// an update.
	/// </summary>
	public IEnumerator ApiCreateGame(NetworkLevelBase game, callback cb) {
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/level/create"), game.ToString());
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				JsonUtility.FromJsonOverwrite(www.downloadHandler.text, game);
				player.AddOrReplaceLevel(game);
				OfflineData.SetNeedUpdatingCombinedRankingsLevel(game.name);
				cb(null, game);
			}
		}else{
			RabbitNetwork.shouldSyncOnNextOnline = true;
			cb("Game offline");
		}
	}

	//Make this happen oftenish (on startup or when diamond count is changed)
	public void SetUserData(callback cb){
		// FillData snapshots the data when SetUserData is called, before the server check, so
		// later changes are not included in this send.
		NetworkUserData data = new NetworkUserData();
		data.FillData();
		StartCoroutine(this.ApiSetUserData(data, cb));
	}

	/// <summary>
	/// PUTs the snapshot as JSON; on success cb receives null for both arguments.
	/// </summary>
	public IEnumerator ApiSetUserData(NetworkUserData data, callback cb){
		yield return serverCheckCaller.CCheckServer();
		if(RabbitNetwork.isOnline) {
			UnityWebRequest www = UnityWebRequest.Put(RabbitNetwork.GenerateURL("/api/user/" + player.authToken + "/userdata"), JsonUtility.ToJson(data));
			www.SetRequestHeader("Content-Type", "application/json");
			yield return www.Send();
			if(!CheckForFail(www, cb)){
				//Sent data
				cb(null, null);
			}
		}else{
			RabbitNetwork.shouldSyncOnNextOnline = true;
			cb("Game offline");
		}
	}
}
