using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.SlotMachine;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Lobby hooks for Facebook: progress sync on start, login prompt and sign-up reward, and the gift
/// button and its badge.
/// </summary>
[Serializable]
public class FacebookLobbyLogic : MonoBehaviour
{
    private bool requestingBadgeUpdate;
    /// <summary>
    /// Fallback sign-up reward, used only when no FacebookConfig is available.
    /// </summary>
    private double CreditGrant = 2500;

    public tk2dUIItem GiftButton;
    public tk2dUIItem FacebookButton;
    public UIBadge GiftBadge;
    public DooberEmitter CoinEmitter;
    public FlyupText FlyupTextPrefab;

    /// <summary>
    /// Static so the login prompt appears at most once per app session across lobby reloads.
    /// </summary>
    public static bool shownOnce = false;

    public Action OnCreditGrant
    {
        get;
        set;
    }

    private UILogic UI { get; set; }

    void Awake()
    {
        if (GiftBadge != null)
        {
            GiftBadge.Hide();
        }
    }

    // Use this for initialization
    static bool TriedFBSync = false;
    protected virtual void Start()
    {
        UI = FindObjectOfType<UILogic>();

                if (UserManager.Instance.User.IsFBUser && !TriedFBSync)
                {
                        TriedFBSync = true;

                        // We need to make sure the FB SDK is initialized before we try to sync up, or we won't have facebook login in time to actually sync shit.
                        if (FB.IsInitialized)
                        {
                                // No big deal speed up if fb is already initialized in time.
                                StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
                        }
                        else
                        {
                                // If the SDK is not ready yet, the sync is deferred until
                                // UserManager reports initialization.
                                UserManager.Instance.OnFBInitialized += () =>
                                        {
                                                try
                                                {
                                                        // If during our SS session our FB initializes, we want to wait for it before allowing to sync.
                                                        UnityRunner.Instance.StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
                                                }
                                                catch
                                                {
                                                        UnityEngine.Debug.Log("FB didnt initialize while user was in the lobby");
                                                }
                                        };
                        }
                }
        if (GiftBadge != null)
        {
            GiftBadge.Hide();
            StartCoroutine(CheckUpdateBadge());
        }

        // Offered before the button logic; TryShowFBLogin has its own checks for sales and
        // repeats.
        if(FB.IsLoggedIn == false)
            TryShowFBLogin();
        
        // Handle disabling the button
        if(FB.IsInitialized && UserManager.Instance.User.Resources.ContainsKey("FBLoginBonus") == false)
        {
            if(FacebookButton != null)
            {
                FacebookButton.gameObject.SetActive(true);
            }
        }
        else if(FacebookButton != null)
        {
            FacebookButton.gameObject.SetActive(false);
        }

        // We don't have email permission. Ask for it so we can get among other things their locale.
        if(FB.IsInitialized && UserManager.Instance.User.IsFBUser)
            FacebookManager.Instance.CheckPermission("email", 
                (permissionResult) =>
                    {
                        if(permissionResult == FBPermissionResult.NotGranted)
                        {
                            Debug.Log("FB: Asking for email permission");
                            FB.LogInWithReadPermissions(new List<string>(){ "email" }, (result) => 
                                {
                                    Debug.Log("FB: email permission result is "+result.RawResult+" "+result.Error);
                                });
                        }
                        else
                        {
                            Debug.Log("Email permission is: " + permissionResult);

                            // If we didn't get our local user info go get it..
                            if (FacebookManager.Instance.LocalUser == null)
                            {
                                FacebookManager.Instance.LoadRemoteOrCachedUser((user) =>
                                {
                                    if (user != null)
                                    {
                                        Debug.Log("Logged in with email permissions for stats calls");
                                    }
                                });
                            }
                        }
                    });

        if (FacebookButton != null)
        {
            FacebookButton.OnClick += FacebookButton_OnClick;
        }
        if (GiftButton != null)
        {
            GiftButton.OnClick += GiftButton_OnClick;
        }
    }

    protected IEnumerator CheckUpdateBadge()
    {
        while (true)
        {
            // Stops polling once the badge is gone, e.g. after the lobby is torn down.
            if (GiftBadge == null || GiftBadge.gameObject == null) { yield break; }

            // If there is a gift dialog up the gift button won't be showing
            if (FindObjectOfType<FBGiftDialog>() == null)
            {
                RequestBadgeUpdate();
            }
            // Refreshes every 30 seconds; foreground resumes also trigger a refresh through
            // OnApplicationPause.
            yield return new WaitForSeconds(30.0f);
        }
    }

    public void RequestBadgeUpdate()
    {
        // The flag stops overlapping request calls; it is only cleared inside the callback, so a
        // callback that never runs blocks later refreshes.
        if (FB.IsLoggedIn && requestingBadgeUpdate == false)
        {
            requestingBadgeUpdate = true;
            FacebookManager.Instance.GetRequests((requests) =>
            {
                requestingBadgeUpdate = false;

                // A gift available from the rocket counts as one extra item on top of pending
                // requests.
                int amount = UserManager.Instance.CanGetGiftFromRocket() ? 1 : 0;

                if (requests != null)
                {
                    amount += requests.Count;
                }

                if (this.GiftBadge != null && this.GiftBadge.gameObject != null && GiftBadge != null)
                {
                    GiftBadge.Show(amount);
                }
            });
        }
    }

    private void OnApplicationPause(bool isPausing)
    {
        // Foreground hook for updating the gift badge
        if (!isPausing)
        {
            RequestBadgeUpdate();
        }
    }

    public void TryShowFBLogin()
    {
        User user = UserManager.Instance.User;

        // Believe they may be logged in but we just couldn't sync with
        // your data.
        if (user.IsFBUser || FB.IsLoggedIn)
        {
            return;
        }
        
        // Skipped while a sale is running so the two prompts do not compete.
        if (SaleManager.Instance.ActiveSale != null)
        {
            return;
        }
        
        if(shownOnce == true)
        {
            return;
        }
        
        ShowFacebookLoginDialog();

        shownOnce = true;
    }
    
    // Handle giving out gifts to users
    private void GiftButton_OnClick()
    {
        StatsManager.Instance.LogEvent("giftUIClick", new Dictionary<string, object>() 
                                                        {
                                                                {"giftCount", GiftBadge == null ? 0 : GiftBadge.Amount }
                                                        });

        if (FB.IsLoggedIn)
        {
            FBGiftDialog dialog = UI.DialogManager.CreateDialog<FBGiftDialog>("FacebookGiftDialog");
            dialog.Init(OnGiftOpened);
            UI.DialogManager.Queue(dialog);
        }
        else
        {
            // Without a login the user is offered the login prompt straight from this dialog.
            this.ShowGenericDialog(string.Empty, "You need to be logged into Facebook to send and receive gifts.", this.ShowFacebookLoginDialog);
        }
    }

    private void OnGiftOpened(int remaining)
    {
        if (this.UI.CurrentSlotMachineUI != null)
        {
            this.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);
        }

        if (this.GiftBadge != null && this.GiftBadge.gameObject != null)
        {
            // Shows the count from the dialog at once, then asks the server for the real total.
            GiftBadge.Show(remaining);
            RequestBadgeUpdate();
        }
    }
    
    void FacebookButton_OnClick()
    {
        StatsManager.Instance.LogEvent("FacebookAttemptAuth", new Dictionary<string, object>());
        
        this.ShowFacebookLoginDialog();
    }
    
    private void ShowFacebookLoginDialog()
    {
        FBLoginPrompt loginDialog = UI.DialogManager.CreateDialog<FBLoginPrompt>("FacebookLoginPrompt");
        loginDialog.Init();
        UI.DialogManager.Queue(loginDialog);
        // Both branches end the same way: hide the connect button, load the local user, refresh
        // the badge and try to grant the bonus.
        loginDialog.OnLoginFacebook += () =>
        {
            if (FB.IsLoggedIn == true)
            {
                StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());
                if (FacebookButton != null)
                {
                    FacebookButton.gameObject.SetActive(false);
                }
                if (FacebookManager.Instance.LocalUser == null)
                {
                    FacebookManager.Instance.LoadRemoteOrCachedUser(null);
                }
                RequestBadgeUpdate();
                StartCoroutine(TryGrantFacebookBonus());
            }
            else
            {
                FB.LogInWithReadPermissions(new List<string>() { "user_friends", "email" }, response =>
                {
                    if (FB.IsLoggedIn)
                    {
                        StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());
                        if (FacebookButton != null)
                        {
                            FacebookButton.gameObject.SetActive(false);
                        }
                        if (FacebookManager.Instance.LocalUser == null)
                        {
                            FacebookManager.Instance.LoadRemoteOrCachedUser(null);
                        }
                        RequestBadgeUpdate();
                        StartCoroutine(TryGrantFacebookBonus());
                    }
                    else
                    {
                        StatsManager.Instance.LogEvent("FacebookAuthFailed", new Dictionary<string, object>());
                    }
                });
            }
        };
    }

    /// <summary>
    /// Loads the Parse copy of the user, reconciles experience with the local user, then grants the
    /// sign-up credits and adds a persistence that keeps them in sync.
    /// </summary>
    IEnumerator TryGrantFacebookBonus()
    {
        bool waiting = true;
        bool waitForSave = false;
        User facebookUser = null;
        User localUser = UserManager.Instance.User;

        // Attempt to get all of the FB Persistence from parse
        var parse = new ParsePersistence();
        parse.LoadUser((user) =>
                       {
                               // Set our result flags
                               facebookUser = user;
                               waiting = false;
                       });

        // Wait until they're done or we timeout
        int tries = 0;
        // Waits at most 20 tries of 0.5 seconds, about 10 seconds, for Parse to answer.
        while (waiting && tries < 20)
        {
                yield return new WaitForSeconds(0.5f);
                tries++;
        }

        // Nothing is granted on timeout, so FBLoginBonus is not set and the connect button stays
        // available for another try.
        if (tries >= 20)
        {
                StatsManager.Instance.LogEvent("ParseLoadUserTimeout", new Dictionary<string, object>());
                this.ShowGenericDialog(string.Empty, "There was an error synchronizing your progress. Please check your connection or try again later.", null);
                yield break;
        }

        // Prepare a CLEAN user of some sort if the fb user was null
        bool forceSave = false;
        if (facebookUser == null)
        {
                StatsManager.Instance.LogEvent("ParseNewUser", new Dictionary<string, object>());
                facebookUser = new User();
                // A brand new Parse user starts with 25000 credits and the experiment's setup, and
                // forceSave makes sure it gets written.
                facebookUser.Credits = 25000;

                UserManager.EnsureSetup(facebookUser);
                SlotMachine.ManagedMode mode = (SlotMachine.ManagedMode)UserManager.Instance.GetExperiment("ManagedUpDown");
                facebookUser.SetupNewUser(mode == SlotMachine.ManagedMode.New || mode == SlotMachine.ManagedMode.Variable);

                forceSave = true;
        }
        else
        {
                StatsManager.Instance.LogEvent("ParseExistingUser", new Dictionary<string, object>());
        }

        // Compare the experience from the two users, if the FB user is below the mobile and we haven't switched yet, upgrade em
        if (facebookUser.Exp < localUser.Exp || forceSave == true)
        {
                facebookUser.Exp = localUser.Exp;
                facebookUser.CheckLevelUp(true);
                waitForSave = true;

                StatsManager.Instance.LogEvent("FBSyncTryUpdateFBExp", new Dictionary<string, object>());
                parse.SaveUser(facebookUser, () =>
                                                        {
                                                                StatsManager.Instance.LogEvent("FBSyncSavedFBExp", new Dictionary<string, object>());
                                                                waitForSave = false;
                                                        });
        }
        else if (localUser.Exp < facebookUser.Exp)
        {
                localUser.Exp = facebookUser.Exp;
                localUser.CheckLevelUp(true);
                StatsManager.Instance.LogEvent("FBSyncSavedMobileExp", new Dictionary<string, object>());
        }
        else
        {
                StatsManager.Instance.LogEvent("FBSyncNotNeeded", new Dictionary<string, object>());
        }
        
        double rewardCredits = CreditGrant;
        FacebookConfig fbConfig = PlatformConstants.GetConfig<FacebookConfig>();
        if(fbConfig != null)
        {
                rewardCredits = fbConfig.CreditGrantOnSignup;
        }
        // Recording FBLoginBonus hides the connect button on later lobby loads, keeping this a
        // one-time reward: a later login (e.g. from the gift button) grants no credits.
        bool bonusGranted = localUser.Resources.ContainsKey("FBLoginBonus");
        localUser.Resources["FBLoginBonus"] = new Resource() { Name = "FBLoginBonus", Count = 1 };
        if (!bonusGranted)
            localUser.Credits += rewardCredits;
        localUser.IsFBUser = true;
        Talvirio.RocketNetwork.Authenticate();

        // Force a save of the user
        UserManager.Instance.Save(true);

        if (this.OnCreditGrant != null)
        {
            this.OnCreditGrant();
        }
        if (localUser.TournamentCollection.UserPlayer == null || String.IsNullOrEmpty(localUser.TournamentCollection.UserPlayer.FacebookId))
        {
            //we can't get the tournament state dirty when the FB login returns, so update the player here
            PersistedLogicManager.Instance.TournamentManager.UpdatePlayer();
        }

        StatsManager.Instance.LogEvent("FBSyncCreditsGranted", new Dictionary<string, object>());

        // Play the audio
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

        // Show the coins fly
        if (CoinEmitter != null && !bonusGranted)
        {
            CoinEmitter.Emit(60, 3.0f, Rect.MinMaxRect(-150, 100, -50, 40));
        }

        // Add some general flyup text to show that free credits were gained
        if (FlyupTextPrefab != null && !bonusGranted)
        {
            FlyupText flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
            if (flyup != null)
            {
                flyup.Fire("+" + rewardCredits + " Credits", new Vector3(240f, -164.8704f, 412));
            }
        }

        // Delay a bit, enough to gap the credit meter rolling up and not so bit a delay the user can't see them.
        yield return new WaitForSeconds(3.0f);
        
        // Wait for the user to have finished saving to Parse.
        while (waitForSave)
        {
                yield return null;
        }

        // Inform them that they're done here
        this.ShowGenericDialog(string.Empty, "You've successfully connected! Enjoy your free credits! You can now exchange gifts and play on anything!", null);
        
        
        // Subscribe to any future level ups to sync, just in case we gain some exp before syncing
        UserManager.Instance.AddPersistence(FBParseSyncPersistence.FromParsePersistence(parse, facebookUser));

        // Let this be set going forward so we don't keep getting hinge lock on every time the load us up.
        TriedFBSync = true;
    }

    private GenericDialog ShowGenericDialog(string title, string message, Action action)
    {
        return this.UI.ShowGenericDialog(title, message, action, false, true);
    }
}
