/*
 * Runs the slot-machine lobby screen: on Start it records lobby analytics, ensures a single
 * LoadTarget object, loads cached lobby-card images and bundles, and starts the DoNetworkUpdates
 * coroutine that fetches config, upgrade notices, bundles, a per-user mod file, challenges,
 * cross-promotions and ad hooks in sequence. Start and OnApplicationPause(resume) both run the
 * daily-bonus streak check and, behind the "FeaturedMachine" experiment and a level gate, rotate
 * the featured machine stored on the user. Choosing a card goes through TransitionToSlot, which
 * either downloads a remote bundle first or calls LoadSlot directly; LoadSlot writes the choice
 * onto LoadTarget and loads the slot level. Update saves the scroll position every frame and
 * PostStart restores it. Subclasses supply the scroll area and fill in the empty virtual hooks for
 * music, credit views, promos, user-mod display and the carousel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Tournaments;
using UnityEngine;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Linq;
using RTUI;
using System.Xml.Serialization;

/// <summary>
/// Base for lobby scenes; subclasses must provide BaseScrollArea, which every scroll, centering and
/// position-saving step here reads or tweens.
/// </summary>
public abstract class LobbyBaseBehaviour : MonoBehaviour
{
    public abstract tk2dUIScrollableArea BaseScrollArea { get; }
    /// <summary>
    /// Sprites bundled with the app; a lobby card whose name is found here never takes a cached PNG
    /// or bundle from disk, and the collection is also handed to the bundle download step.
    /// </summary>
    public tk2dSpriteCollectionData LocalLobbyCardSprites;
    public tk2dUIItem ScrollLeftButton;
    public tk2dUIItem ScrollRightButton;
    public float ScrollButtonInterval = 0.1f;
    public DooberEmitter CreditEmitter;
    public GameObject CreditWinPrefab;
    /// <summary>
    /// Shared by the upgrade-notice download and Util.TryDownloadBundleAndDependencies inside
    /// DoNetworkUpdates.
    /// </summary>
    private readonly RemoteAssetManager m_assetManager = new RemoteAssetManager();
    /// <summary>
    /// The one LoadTarget kept in the scene by Start; LoadSlot writes the chosen machine onto it
    /// before the slot level is loaded.
    /// </summary>
    protected LoadTarget LoadTarget;
    private Tweener scrollTween;
    /// <summary>
    /// Raised after a user mod with a non-empty message has been applied, so listeners can rebuild
    /// the lobby.
    /// </summary>
    public event Action ReloadLobby;

    public virtual void Start()
    {
        // Clearing "isFeatured" on every lobby start means only a later LoadSlot of a featured
        // card sets it back to 1.
        StatsManager.Instance.GameLocation = "lobby";
        StatsManager.Instance.QuickEvent("Lobby_Started");
        UserManager.Instance.User.GetResource("isFeatured").Count = 0;
        // Limit the app to 60 fps
        Application.targetFrameRate = 60;

        // Disable the screen sleep feature
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // travel to the game
        LoadTarget = FindObjectOfType<LoadTarget>();
        // Find-or-create, then destroy every other LoadTarget, so exactly one instance remains
        // even if an earlier scene left its own behind.
        if (LoadTarget == null)
        {
            var go = new GameObject("LoadTarget");
            LoadTarget = go.AddComponent<LoadTarget>();
        }
        foreach (var obj in FindObjectsOfType(typeof(LoadTarget)))
        {
            if (obj != LoadTarget)
            {
                Destroy((obj as LoadTarget).gameObject);
            }
        }
        // The lobby state is entered only from the initial-loading state or the lobby state
        // itself; any other current state is left unchanged.
        if(GameStateMachine.Instance.CurrentState is InitLoadingGameState || GameStateMachine.Instance.CurrentState is LobbyGameState)
            GameStateMachine.Instance.TransitionTo(new LobbyGameState());

		// Runs before DoNetworkUpdates starts, so cards can show cached art while fresh downloads
		// are still pending.
		LoadCachedLobbyCards();

        StartCoroutine(DoNetworkUpdates());

        AdManager.Instance.PreloadAds();

        AssetBundleManager.Instance.OnLoadError += OnAssetBundleLoadError;

        ScrollLeftButton.OnClick += ScrollLeftButton_OnClick;
        ScrollRightButton.OnClick += ScrollRightButton_OnClick;
        // Both scroll buttons end up inactive here and after every scroll sequence, because
        // UpdateScrollButtonVisibility deactivates both.
        UpdateScrollButtonVisibility();

        // Give out Daily Bonus if Applicable
        CheckForConsecutiveDailyBonus();

        // The same experiment and level gate (above level 7) is applied again on resume in
        // OnApplicationPause.
        if (UserManager.Instance.GetExperiment("FeaturedMachine") == 1 && UserManager.Instance.User.Level.LevelNum > 7)
        {
            UpdateFeaturedMachine();
        }
                
        IncentiveManager.Instance.CheckAppLink();
        var triggerParams = new TriggerParams();
        // A single TriggerParams instance is shared by the lobby-loaded notification scheduling
        // and the special-offer lookup.
        IncentiveManager.Instance.ScheduleTriggeredNotifications<LobbyLoadedTrigger, TriggerParams>(triggerParams);
        var specialOffer = SpecialOfferManager.Instance.GetActiveOffer<LobbyLoadedTrigger, TriggerParams>(triggerParams);
        if(specialOffer != null)
        {
            // Started on UnityRunner rather than on this behaviour, so the dialog coroutine is not
            // tied to this component's coroutines.
            UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(specialOffer));
        }
        
        RocketCardManager.Instance.GrantInitialRocketCards();
    }

    void OnDestroy()
    {
        // Kills all HOTween tweens, including scroll tweens still targeting BaseScrollArea, so
        // none keep running against a destroyed lobby.
        HOTween.Kill();
        // Unsubscribing keeps the asset-bundle manager from calling back into this destroyed
        // instance.
        AssetBundleManager.Instance.OnLoadError -= OnAssetBundleLoadError;
    }
    
    protected void PostStart()
    {
        IncentiveManager.Instance.FlushAndCreateNoonIncentive();

        // The saved position comes from Update, which stores BaseScrollArea.Value every frame
        // while the lobby is open.
        if (UserManager.Instance.User.LobbyPositionSaved)
        {
            BaseScrollArea.Value = (float)UserManager.Instance.User.LastLobbyPosition;
        }

        StatsManager.Instance.QuickEvent("Lobby_StartCompleted");
    }

	/// <summary>
	/// Converts a card's x position into a scroll Value and tweens to it over 0.5 s.
	/// </summary>
	public void CenterLobbyOnCard(float xPos)
	{
		float value = xPos / BaseScrollArea.ContentLength;
		// Moves the value away from the midpoint by a fraction of its distance: xPos 750 with
		// ContentLength 1000 gives 0.75, plus 0.25 / 4.75 ≈ 0.053, so about 0.803; a card at 0.25
		// moves to about 0.197.
		value += (value - 0.5f) / 4.75f;

		HOTween.To(BaseScrollArea, 0.5f, new TweenParms().Prop("Value", value) );
	}
	
    public virtual void Update()
    {
        // Escape only acts when a UILogic exists and reports no dialog block, so a back press
        // never stacks over a blocking dialog.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            var uiLogic = FindObjectOfType<UILogic>();
            if(uiLogic != null && !uiLogic.HasDialogBlock())
            {
                // A CurrentLobby of -1 is replaced with 1 and the "LobbyLoader" scene is loaded
                // instead of offering to quit.
                if(UserManager.Instance.User.CurrentLobby == -1) // first time
                {
                    UserManager.Instance.User.CurrentLobby = 1;
                    Application.LoadLevel("LobbyLoader");
                }
                else
                {
                    var newDialog = uiLogic.DialogManager.CreateDialog<GenericDialog>("GenericDialog");
                    newDialog.Init("Quit Game", "Are you sure?", Application.Quit, true, true);
                    uiLogic.DialogManager.Queue(newDialog);
                }
            }
        }
        // Written every frame, so the last Value before the scene leaves is what PostStart
        // restores next time.
        UserManager.Instance.User.LobbyPositionSaved = true;
        UserManager.Instance.User.LastLobbyPosition = BaseScrollArea.Value;
    }

    void UpdateScrollButtonVisibility()
    {
        ScrollLeftButton.gameObject.SetActive(false);
        ScrollRightButton.gameObject.SetActive(false);
    }

	/// <summary>
	/// Fills Util.RemoteLobbyCardMap with textures and Util.RemoteDeluxeLobbyCardMap with asset
	/// bundles read from persistentDataPath as "&lt;name&gt;.png" and "&lt;name&gt;.unity3d". It
	/// does nothing without a saved bundle config or a local sprite collection.
	/// </summary>
	void LoadCachedLobbyCards()
	{
		var lastConfig = UserManager.Instance.User.LastBundleConfig;
		
        if (lastConfig == null)
            return;
		
        if( LocalLobbyCardSprites == null )
            return;
		
        foreach (var bundle in lastConfig.Bundles)
		{
			// If we are downloading a card already, don't apply cached payload
			if( Util.RemoteLobbyCardMap.ContainsKey(bundle.Name) || Util.RemoteDeluxeLobbyCardMap.ContainsKey(bundle.Name))
				continue;
				
			// If this is one of our local sprites, then don't apply cached payload
			if( LocalLobbyCardSprites.GetSpriteIdByName(bundle.Name, -1) != -1 )
				continue;
				
			var cachedPngPath = Path.Combine(Application.persistentDataPath, bundle.Name + ".png");
			var cachedBundlePath = Path.Combine(Application.persistentDataPath, bundle.Name + ".unity3d");
			
			// Load cached png files into file map
			if( File.Exists(cachedPngPath) )
			{
				var cachedBytes = File.ReadAllBytes(cachedPngPath);
				// create a bogus 2x2 texture, it'll get replaced by LoadImage
				var tex = new Texture2D(2,2,TextureFormat.ARGB4444, false);
				// If LoadImage fails the texture is dropped and the map keeps no entry for this
				// card.
				if( tex.LoadImage(cachedBytes) )
				{
					Util.RemoteLobbyCardMap[bundle.Name] = tex;
				}
			}
			
			// Load cached bundles into bundle map
			if( File.Exists(cachedBundlePath) )
			{
				// The whole file is read into memory before AssetBundle.LoadFromMemory; a null
				// result leaves the deluxe map without an entry.
				var assetBundle =  AssetBundle.LoadFromMemory(File.ReadAllBytes(cachedBundlePath));
				if( assetBundle != null )
				{
					Util.RemoteDeluxeLobbyCardMap[bundle.Name] = assetBundle;
				}
			}
			
		}
	}

    /// <summary>
    /// Tweens the scroll Value down by ScrollButtonInterval over 0.5 s, then runs the visibility
    /// update; with the default 0.1, a Value of 0.3 goes to 0.2.
    /// </summary>
    void ScrollLeftButton_OnClick()
    {
        Sequence seq = new Sequence();
        seq.Append(HOTween.To(BaseScrollArea, 0.5f, new TweenParms().Prop("Value", BaseScrollArea.Value - ScrollButtonInterval)));
        seq.AppendCallback(UpdateScrollButtonVisibility);
        seq.Play();
    }
    /// <summary>
    /// Mirror of the left button: a Value of 0.3 tweens to 0.4 with the default interval.
    /// </summary>
    void ScrollRightButton_OnClick()
    {
        Sequence seq = new Sequence();
        seq.Append(HOTween.To(BaseScrollArea, 0.5f, new TweenParms().Prop("Value", BaseScrollArea.Value + ScrollButtonInterval)));
        seq.AppendCallback(UpdateScrollButtonVisibility);
        seq.Play();
    }

    /// <summary>
    /// Only the resume case (pauseStatus false) does work: it logs and clears the notification id,
    /// starts a stats session and repeats the daily-bonus and featured-machine checks from Start.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            Debug.Log("Lobby Session Start Pause");
            Debug.Log("NOTIF ID: "+ELANManager.GetNotifID());
            ELANManager.ClearNotifID();
            StatsManager.Instance.SessionStart();

            // Make sure we have given the Daily Bonus if Applicable
            CheckForConsecutiveDailyBonus();

            if (UserManager.Instance.GetExperiment("FeaturedMachine") == 1 && UserManager.Instance.User.Level.LevelNum > 7)
            {
                UpdateFeaturedMachine();
            }
        }
        
    }

    public virtual void ShowPromoImage(CrossPromotion promo, tk2dSpriteCollectionData spriteData)
    {
    }

    public virtual bool ShowPurchaseSweetenerImage()
    {
        return false;
    }

    public virtual void ShowUserMod(UserMod userMod) { }

    /// <summary>
    /// Default handling clears the promoted-download failure flag; subclasses that override it
    /// decide whether to keep that.
    /// </summary>
    public virtual void OnAssetBundleLoadError() {
        AssetBundleManager.Instance.PromotedDownloadFailure = false;
    }

    public void TransitionToSlot(BundleDescription bundle, DownloadableLobbyCard card)
    {
        TransitionToSlot(bundle.Name, bundle.LoadType, card, bundle.Level);
    }

    /// <summary>
    /// "ComingSoon" cards do nothing. The "Remote" type downloads the bundle first through
    /// LoadSlotAsync; every other type loads at once. The featured flag is false whenever card is
    /// null.
    /// </summary>
    public void TransitionToSlot(string name, string type, DownloadableLobbyCard card, int level)
    {
        if(name == "ComingSoon")
            return;

        Debug.Log(name + " " + type);

        if(type == "Remote")
        {
            StartCoroutine(LoadSlotAsync(name, card));
        }
        else
        {
            LoadSlot(name, type, level, card != null && (card as LobbyCard).IsFeaturedMachine);
        }
    }

    /// <summary>
    /// Logs the selection, sets the "isFeatured" resource, works out the high-roller flag, then
    /// writes name, type and that flag onto LoadTarget before calling Util.LoadSlotLevel.
    /// </summary>
    private void LoadSlot(string name, string type, int level, bool isFeatured=false)
    {
        bool isFeaturedUnlocked = false;

        var currentBundle = UserManager.Instance.User.LastBundleConfig.Bundles.FirstOrDefault(b => b.Name == name);
        
        if(currentBundle != null)
        {
            // Only the first lobby layout is searched; machines in it compare player level with
            // the bundle level, and other machines fall back to the VIP lounge tier check.
            if(UserManager.Instance.User.LastBundleConfig.LobbyLayouts[0].LobbyItems.FirstOrDefault(b => b.Name == name) != null)
            {
                // True when the player's level is below the bundle's level; with level 12 and
                // bundle level 15 it is true, with level 20 it is false.
                isFeaturedUnlocked = UserManager.Instance.User.Level.LevelNum < currentBundle.Level;
            }
            else
            {
                var vipLoungeConfig = UserManager.Instance.User.LastBundleConfig.VIPLoungeConfigs.FirstOrDefault(b => b.MachineName == name);
                if(vipLoungeConfig != null)
                {
                    // True when the player's VIP tier is below the lounge's UnlockTier; it stays
                    // false when the machine is in neither list.
                    isFeaturedUnlocked = UserManager.Instance.User.CalculateVIPTier()  < vipLoungeConfig.UnlockTier;
                }
            }
        }

        // Record the slot for analytics
        StatsManager.Instance.LogEvent("selectMachine", new Dictionary<string, object>() {
            { "machine", name },
            { "machineLevel", level },
            { "isFeaturedUnlocked", isFeaturedUnlocked },
            { "isFeatured", isFeatured }});

        //this is to allow the audience dial on the slot to display
        UserManager.Instance.User.GetResource("isFeatured").Count = isFeatured ? 1 : 0;

        // See if the silver card is part of the high roller list
        bool isSilver = false;
        // The high-roller flag is set when any HighRollerConfigs entry has an Id equal to the
        // machine name; a null list leaves it false.
        var hrs = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs;
        if ( hrs != null)
        {
            foreach (var hr in hrs)
            {
                if (hr.Id == name)
                {
                    isSilver = true;
                    break;
                }
            }
        }
        LoadTarget.MachineName = name;
        LoadTarget.LoadType = type;
        LoadTarget.IsHighRoller = isSilver;
        Util.LoadSlotLevel(name);
    }

	/// <summary>
	/// Downloads a remote machine's bundle while the card shows progress, then hands off to
	/// LoadSlot with the bundle's own load type and level.
	/// </summary>
	IEnumerator LoadSlotAsync(string machineName, DownloadableLobbyCard card)
	{
		// A second tap during a download is ignored, so two loaders never run for the same card.
		if( card.IsRemoteDownloading() )
		{
			Debug.Log("Lobby already downloading");
			yield break;
		}

		var bundle = UserManager.Instance.User.LastBundleConfig.Bundles.Find(b => b.Name == machineName);
		if( bundle == null )
		{
			Debug.Log("Couldnt find bundle description for slot " + machineName);
			yield break;
		}


		var loader = new AssetBundleLoader();
		loader.warmCache = true;
		card.ShowDownloadProgress(loader);

		var url = AssetBundleManager.GetBundleUrl(bundle);
		// The bundle is fetched by URL and version under the key machineName + "Machine", and the
		// coroutine waits for it before hiding the progress display.
		yield return StartCoroutine(loader.LoadBundle(url, bundle.Version, machineName+"Machine"));

		card.EndDownloadProgress();

		LoadSlot(machineName, bundle.LoadType, bundle.Level, (card as LobbyCard).IsFeaturedMachine);
	}

	/// <summary>
	/// Reloads remote config and applies it only when RemoteConfig.LastLoadedVersion went up during
	/// the load: 12 before and 13 after applies and refreshes the ConfigTracker text, while 13 and
	/// 13 changes nothing.
	/// </summary>
	IEnumerator LoadConfig() 
	{

		int prevBundleVersion = RemoteConfig.LastLoadedVersion;
		var rc = new RemoteConfig();
		yield return StartCoroutine(rc.LoadFromWeb());
		int newBundleVersion = RemoteConfig.LastLoadedVersion;
		if (newBundleVersion > prevBundleVersion)
		{
			rc.UpdateGameFromConfig();
			ConfigTracker configTrackerScript = GameObject.Find("ConfigTracker").GetComponent<ConfigTracker>();
			configTrackerScript.updateText();
		}
	}

	/// <summary>
	/// Runs the lobby's network work in order, waiting on the config, the bundle download and the
	/// user-mod fetch, then challenges, promos, ad hooks, new-data download and the carousel.
	/// </summary>
	IEnumerator DoNetworkUpdates()
    {
		yield return StartCoroutine(LoadConfig());
        var upgradeUrl = RemoteAssetManager.GetPlatformUrl("VersionUpgrade.txt");
        // The upgrade notice is cached for 10 days and handled in an OnComplete callback; the
        // coroutine does not wait for it and moves straight on to the bundle download.
        var remoteUpgradeInfo = m_assetManager.Load<RemoteJSON>(upgradeUrl, cacheVersion: 0, cacheDurationInDays: 10);
        remoteUpgradeInfo.OnComplete += remoteAsset =>
        {
            const string upgradeInfoKey = "upgradeInfo";
            if (remoteUpgradeInfo.Data != null && remoteUpgradeInfo.Data.ContainsKey(upgradeInfoKey))
            {
                var upgradeInfo = remoteUpgradeInfo.Data[upgradeInfoKey] as Dictionary<string, object>;
                var rateConfig = PlatformConstants.GetConfig<RateAppConfig>();

                // Missing "message" or "url" keys fall back to a default text and to the rate-app
                // store URL, or a fixed store URL when no RateAppConfig exists.
                var message = upgradeInfo.ContainsKey("message") ? upgradeInfo["message"] as string : "Upgrade your app now for the latest improvements, fixes, and machines!";
                var storeUrl = rateConfig != null ? rateConfig.Url : "http://store.example/";
                var targetUrl = upgradeInfo.ContainsKey("url") ? upgradeInfo["url"] as string : storeUrl;
                // "required" counts only when its value is a bool; a missing key or any other type
                // gives false.
                var required = upgradeInfo.ContainsKey("required") ? (upgradeInfo["required"] as System.Nullable<bool>) ?? false : false; 

                var uiLogic = FindObjectOfType<UILogic>();
                // When the update is required, the two trailing flags are false, so the dialog is
                // shown without those options.
                uiLogic.ShowGenericDialog("Install Update?", message, () => Application.OpenURL(targetUrl), !required, !required);
            }

            // The remote asset is disposed once handled, whether or not it held upgrade info.
            remoteUpgradeInfo.Dispose();
        };

        yield return StartCoroutine(Util.TryDownloadBundleAndDependencies(m_assetManager, LocalLobbyCardSprites));


        // The user mod is fetched from a per-user path under REMOTE_GAME_BASE; any request error
        // skips the whole user-mod block.
        var usermodwww = new WWW(PlatformConstants.REMOTE_GAME_BASE + "/Users/" + UserManager.Instance.User.UserID + "/UserMod.bytes");
		yield return usermodwww;
		if(string.IsNullOrEmpty(usermodwww.error))
		{
            try
            {
                StatsManager.Instance.QuickEvent("UserMod_Found", true);

                Stream s = new MemoryStream(usermodwww.bytes);
                
                UserMod userMod = new UserMod(s);
                // Credits are sampled before and after the mod so only the change is reported:
                // 1000 before and 1500 after appends an inflow of 500 under "usermod".
                double startingCredits = UserManager.Instance.User.Credits;
                if (userMod.TryExecuteMod(UserManager.Instance.User))
                {
                    if (startingCredits != UserManager.Instance.User.Credits)
                    {
                        double creditsDelta = UserManager.Instance.User.Credits - startingCredits;
                        StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "usermod", creditsDelta);
                    }

                    // The user is saved straight after a successful mod, before the analytics
                    // events and the stage skip.
                    UserManager.Instance.Save(true);

                    foreach (var resource in userMod.Absolutes)
                    {
                        StatsManager.Instance.LogEvent("UserModUpdate", 
                            new Dictionary<string, object>() {
                                { "version", userMod.Version },
                                { "resource", resource.Name }, 
                                { "amount", resource.Count },
                                { "action", "absolute" }},
                            false, 0, true);
                    }
                    foreach (var resource in userMod.Deltas)
                    {
                        StatsManager.Instance.LogEvent("UserModUpdate",
                            new Dictionary<string, object>() {
                                { "version", userMod.Version },
                                { "resource", resource.Name }, 
                                { "amount", resource.Count },
                                { "action", "delta" }},
                            false, 0, true);
                    }

                    // this is an admin feature to skip to the stage specified by the UserMod
                    if (PlatformConstants.GetConfig<MissionAppConfig>() != null) // mission app only
                    {
                        // A positive "SkipToStage" is applied once and then reset to 0, so the
                        // skip does not repeat on the next lobby load.
                        int stageTarget = (int)UserManager.Instance.User.GetResource("SkipToStage").Count;
                        if (stageTarget > 0)
                        {
                            StageManager.Instance.SkipToStage(stageTarget);
                            UserManager.Instance.User.SetResource("SkipToStage", 0);
                        }
                    }

                    // Only a mod with a message is shown to the player and raises ReloadLobby.
                    if (!string.IsNullOrEmpty(userMod.Message))
                    {
                        ShowUserMod(userMod);

                        if (ReloadLobby != null)
                            ReloadLobby();
                    }
                }
                
                // Experiment overrides are applied even when TryExecuteMod returns false.
                if (userMod.Experiments != null)
                {
                    foreach (Experiment exp in userMod.Experiments)
                    {
                        UserManager.Instance.SetExperimentOverrideAdmin(exp.Name, exp.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse or apply failures are logged and swallowed, so the rest of
                // DoNetworkUpdates still runs.
                Debug.LogError("Exception while retrieving usermod file from net:\n" + ex);
            }
        }

        StatsManager.Instance.SendExperimentStats();
         
        // Cross-version challenges load at most once per UserManager until the load sets the flag.
        if(!UserManager.Instance.CrossVersionChallengesLoaded)
        {
            yield return StartCoroutine(LoadCrossVersionChallengesConfig());       
        }

        if (UserManager.Instance.GetExperiment("XPromoLobby") != 0)
        {
            CrossPromotion promo = CrossPromotionManager.GetCrossPromotion();
            if (promo != null && promo.Placements.ContainsKey(CrossPromotion.Placement.LobbyCard))
            {
                CrossPromotionManager.GetCrossPromoImage(promo, CrossPromotion.Placement.LobbyCard, (promoSpriteData) =>
                {
                    ShowPromoImage(promo, promoSpriteData);
                });
            }
        }

        // The first lobby load seen by AdManager fires "session_start" and sets LoadedLobbyOnce;
        // every later one fires "return_to_lobby".
        if (AdManager.Instance.LoadedLobbyOnce)
        {
            AdManager.Instance.TriggerAdHook("return_to_lobby", false);
        }
        else
        {
            AdManager.Instance.TriggerAdHook("session_start", false);
            AdManager.Instance.LoadedLobbyOnce = true;
        }

        AssetBundleManager.Instance.DownloadNewData();
        LoadCarousel();
    }

    /// <summary>
    /// Loads challenges from disk first, then waits for the web load; the loaded flag is set only
    /// when the web load reports the config as loaded.
    /// </summary>
    IEnumerator LoadCrossVersionChallengesConfig()
    {
        ChallengeManager.Instance.LoadFromDisk();

        yield return StartCoroutine(ChallengeManager.Instance.LoadFromWeb());

        if (ChallengeManager.Instance.CrossVersionChallengesConfigLoaded)
        {
            OnCrossVersionChallengesConfigLoaded();
        }
    }

    void OnCrossVersionChallengesConfigLoaded()
    {
        UserManager.Instance.CrossVersionChallengesLoaded = true;
    }

    public virtual void EmitCoinDoobers()
    {

    }

    /// <summary>
    /// Queues one daily-bonus dialog per eligible day and applies its rewards only when the dialog
    /// closes, so the date and streak stay unchanged until then.
    /// </summary>
    public void CheckForConsecutiveDailyBonus()
    {
        // As there are multiple places where this function can be called, don't open a daily bonus dialog if one is already open or queued
        UILogic logic = (UILogic)FindObjectOfType(typeof(UILogic));
        List<DialogView> currentDialogList = logic.DialogManager.GetCurrentDialogs();
        foreach (var d in currentDialogList)
        {
            if (d is DailyBonusDialog)
            {
                return;
            }
        }
        Queue<DialogView> queuedDialogList = logic.DialogManager.GetQueuedDialogs();
        foreach (var d in queuedDialogList)
        {
            if (d is DailyBonusDialog)
            {
                return;
            }
        }

        // A date stored under the older key is converted with ToLocalTime, moved to
        // "ConsecutiveDailyBonusLocal" and removed, so later checks read local time only.
        var lastDateSaved = UserManager.Instance.User.GetDate("ConsecutiveDailyBonusCollect");
        if (lastDateSaved != null)
        {
            DateTime oldTimeStamp = (DateTime)lastDateSaved;
            DateTime oldTimeStampLocal = oldTimeStamp.ToLocalTime();
            UserManager.Instance.User.Dates.Remove("ConsecutiveDailyBonusCollect");
            UserManager.Instance.User.SetDate("ConsecutiveDailyBonusLocal", oldTimeStampLocal);
        }
        
        lastDateSaved = UserManager.Instance.User.GetDate("ConsecutiveDailyBonusLocal");
        DateTime now = DateTime.Now;
        //  reset streak at 1, the first time they play in a day, they get 500, the second time they get 1000
        int streak = 1;
        int displayStreak = 1;
        bool updateStreak = false;
        // if we have never collected daily bonus (for this build) start streak at 1, if we have collected check if we need to reset streak or apply streak
        if (lastDateSaved == null)
        {
            streak = 1;
            displayStreak = streak;
            updateStreak = true;
        }
        else
        {
            // if it has been 2 days or more since the last time playing, reset streak
            int days = ((DateTime)lastDateSaved).DaysSinceDate(); // Util DateTimeEx
            // Zero days means already collected today, so nothing is queued; more than one day
            // restarts at 1; exactly one day extends the streak.
            if (days > 1) // player hasn't collected bonus for more than a day
            { // reset streak
                streak = 1;
                displayStreak = streak;
                updateStreak = true;
                StatsManager.Instance.QuickEvent("DailyBonusStreakReset");
            }
            else if (days == 1) // player has collected bonus a day ago
            { // apply streak
                // +1 to the current streak
                streak = Convert.ToInt32(UserManager.Instance.User.GetResource("ConsecutiveDailyBonus").Count + 1);
                displayStreak = streak;
                // The stored and displayed streak can keep growing, but the payout multiplier is
                // capped at 5: a saved count of 6 gives a displayStreak of 7 and a streak of 5.
                streak = Math.Min(streak, 5);
                updateStreak = true;
            }
            // nothing changes if player played earlier during the day
        }
        if (updateStreak)
        {
            // 500 is used when no DailyBonusConfig exists.
            int streakMultiplier = 500;
            var dbc = PlatformConstants.GetConfig<DailyBonusConfig>();
            if (dbc != null)
                streakMultiplier = dbc.StreakMultiplier;
            var dialog = logic.DialogManager.CreateDialog<DailyBonusDialog>("DailyBonusDialog");
            var vipConfig = PlatformConstants.GetConfig<VIPConfig>();
            VIPTier tier = vipConfig.Tiers[VIPUserEx.CalculateVIPTier(UserManager.Instance.User, vipConfig.Tiers)];

            var creditGrant = streakMultiplier * streak;
            // The VIP tier's DailyBonusPercent adds a rounded extra: streak 5 at 500 gives 2500,
            // and a percent of 0.1 adds 250 for a total of 2750.
            var vipCreditGrant = Math.Round(creditGrant * tier.DailyBonusPercent);
            var totalCreditGrant = creditGrant + vipCreditGrant;

            StatsManager.Instance.LogEvent("DailyBonusStreakRewarded", new Dictionary<string, object>() {
                { "streak", displayStreak },
                { "multiplier", streak },
                { "total", totalCreditGrant }});

            dialog.Init(displayStreak, streakMultiplier, streak, vipCreditGrant, totalCreditGrant);
            logic.DialogManager.Queue(dialog);
            // Credits, the streak count and today's date are written only on close, so a dialog
            // never closed leaves the bonus to be offered again.
            dialog.OnClose += () => {
                EmitCoinDoobers();
                UserManager.Instance.User.Credits += totalCreditGrant;
                UserManager.Instance.User.GetResource("ConsecutiveDailyBonus").Count = displayStreak;
                UserManager.Instance.User.SetDate("ConsecutiveDailyBonusLocal", now);
                StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "dailyStreak", totalCreditGrant );

                // The welcome-back incentive uses the next day's multiplier, capped at 5: streak 2
                // gives 500 × 3 = 1500 tickets plus the rounded VIP share.
                int gambleBonusTicketTotal = streakMultiplier * (Math.Min(streak+1, 5));
                var gambleBonusVipTicketGrant = Math.Round(gambleBonusTicketTotal * tier.DailyBonusPercent);

                IncentiveManager.Instance.FlushAndCreateWelcomeBackIncentive((int)(gambleBonusTicketTotal + gambleBonusVipTicketGrant));

                UserManager.Instance.Save(true);
            };           
        }
    }

    public virtual void StopMusic()
    {
    }

    public virtual void StartMusic()
    {
    }

    public virtual void PauseCreditView()
    {
    }

    public virtual void StartCreditView()
    {
    }
    
    protected virtual void LoadCarousel()
    {
    }
    
    public virtual void UpdateCardDownloadStatus(string machineName)
    {
    }

    /// <summary>
    /// Keeps the user's FeaturedMachines list, newest first and at most 10 names. A new machine is
    /// picked the first time; after that FeaturedMachineDays counts elapsed days and a new pick
    /// comes when it passes 2. The head entry is then checked against the current config.
    /// </summary>
    private void UpdateFeaturedMachine()
    {
        DateTime? featuredMachineDate = UserManager.Instance.User.GetDate("FeaturedMachine");

        // Only the first lobby layout is used for picking and validation.
        LobbyLayoutConfig lobby = UserManager.Instance.User.LastBundleConfig.LobbyLayouts[0]; // assuming there is at least one layout
        List<VIPLoungeConfig> vipLoungeItems = UserManager.Instance.User.LastBundleConfig.VIPLoungeConfigs;
        // Have we picked a designated Featured Machine before
        if (featuredMachineDate == null || UserManager.Instance.User.FeaturedMachines.Count == 0)
        {
            // Assign the current date to FeaturedMachine User
            UserManager.Instance.User.SetDate("FeaturedMachine", DateTime.Now);
            // The day counter restarts from 0 together with the date whenever a fresh machine is
            // chosen.
            UserManager.Instance.User.GetResource("FeaturedMachineDays").Count = 0;
            // Select a FeaturedMachine totally random
            LobbyItem newFeaturedMachine = SelectNewFeaturedMachine(lobby);
            if (newFeaturedMachine != null)
            {
                UserManager.Instance.User.FeaturedMachines.Add(newFeaturedMachine.Name);
            }
        }
        else
        {
			DateTime last = featuredMachineDate.Value;

            int days = Util.DaysSinceDate(last);		// Util DateTimeEx
            // Each check made on a later day adds one and restamps the date, so the third such
            // check picks a new machine: counts 1, 2, then 3 > 2.
            if (days >= 1)
            {
                UserManager.Instance.User.GetResource("FeaturedMachineDays").Count++;
                // Assign the current date to FeaturedMachine User
                UserManager.Instance.User.SetDate("FeaturedMachine", DateTime.Now);
                if (UserManager.Instance.User.GetResource("FeaturedMachineDays").Count > 2)
                {
                    UserManager.Instance.User.GetResource("FeaturedMachineDays").Count = 0;
                    // Select a FeaturedMachine totally random
                    LobbyItem newFeaturedMachine = SelectNewFeaturedMachine(lobby);
                    if (newFeaturedMachine != null)
                    {
                        string newFeaturedMachineName = newFeaturedMachine.Name;
                        // The new pick goes to the front and the eleventh entry is dropped,
                        // keeping at most 10 names that SelectNewFeaturedMachine will skip.
                        UserManager.Instance.User.FeaturedMachines.Insert(0,newFeaturedMachineName);
                        if (UserManager.Instance.User.FeaturedMachines.Count > 10)
                            UserManager.Instance.User.FeaturedMachines.RemoveAt(10);

                        if (LobbyPage.FeaturedPointer != null && (LobbyPage.FeaturedPointer.gameObject != null))
                        {
                            var newCurrentBundle =  UserManager.Instance.User.LastBundleConfig.Bundles.FirstOrDefault(b => b.Name == newFeaturedMachineName);
                            if (newCurrentBundle != null)
                            {

                                // Single cards show the pointer and the single featured card; tall
                                // cards hide both and show the tall card. Other sizes leave the
                                // display unchanged.
                                switch (newFeaturedMachine.Size)
                                {
                                    case CardSize.Single:
                                        LobbyPage.FeaturedPointer.gameObject.SetActive(true);
                                        LobbyPage.FeaturedCardSingle.gameObject.SetActive(true);
                                        LobbyPage.FeaturedCardTall.gameObject.SetActive(false);
                                        LobbyPage.FeaturedPointer.Populate(newCurrentBundle, newFeaturedMachine, false, LobbyCard.CardState.FeaturedPointer);
                                        LobbyPage.FeaturedCardSingle.Populate(newCurrentBundle, newFeaturedMachine, false, LobbyCard.CardState.Featured);
                                        break;
                                    case CardSize.Tall:
                                        LobbyPage.FeaturedPointer.gameObject.SetActive(false);
                                        LobbyPage.FeaturedCardSingle.gameObject.SetActive(false);
                                        LobbyPage.FeaturedCardTall.gameObject.SetActive(true);
                                        LobbyPage.FeaturedCardTall.Populate(newCurrentBundle, newFeaturedMachine, false, LobbyCard.CardState.Featured);
                                        break;
                                    default:
                                        // do nothing
                                        break;
                                }
                            }

                        }
                    }
                }
            }
        }

        // If the head name is in neither the first layout nor the VIP lounge list, for example
        // after a machine leaves the config, a new machine is chosen and the day count restarts.
        if (lobby.LobbyItems.FirstOrDefault(b => b.Name == UserManager.Instance.User.FeaturedMachines[0]) == null &&
            vipLoungeItems.FirstOrDefault(b => b.MachineName == UserManager.Instance.User.FeaturedMachines[0]) == null)
        {
            // Something went wrong, start over
            UserManager.Instance.User.SetDate("FeaturedMachine", DateTime.Now);
            UserManager.Instance.User.GetResource("FeaturedMachineDays").Count = 0;
            // Select a FeaturedMachine totally random
            LobbyItem newFeaturedMachine = SelectNewFeaturedMachine(lobby);
            if (newFeaturedMachine != null)
            {
                UserManager.Instance.User.FeaturedMachines.Insert(0,newFeaturedMachine.Name);
                if (UserManager.Instance.User.FeaturedMachines.Count > 10)
                    UserManager.Instance.User.FeaturedMachines.RemoveAt(10);
            }
        }
    }

    /// <summary>
    /// Picks uniformly at random among first-layout items not already in FeaturedMachines and whose
    /// names do not contain "ComingSoon"; returns null when none remain.
    /// </summary>
    private LobbyItem SelectNewFeaturedMachine(LobbyLayoutConfig lobby)
    {
        var prevFeaturedCheck = UserManager.Instance.User.FeaturedMachines;
        // Because the history holds at most 10 names, a machine can be chosen again once it has
        // dropped off the end of the list.
        List<LobbyItem> lobbyItemsNew = lobby.LobbyItems.Where(item => prevFeaturedCheck.Contains(item.Name) == false && item.Name.Contains("ComingSoon") == false).ToList();
        System.Random random = new System.Random();
        if (lobbyItemsNew.Count != 0)
        {
            return lobbyItemsNew[random.Next(lobbyItemsNew.Count)];
        }
        else
        {
            return null;
        }
    }
}
