using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Engine.Datastore;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Lobby widget for the timed free-credit bonus: counts down until the user's bonus window has
/// passed since LastCollection, then shows a bouncing collect button.
/// </summary>
public class DailyBonusLobbyLogic : MonoBehaviour
{
    public DooberEmitter CoinEmitter;
    public tk2dUIItem CollectButton;
    public tk2dUIItem WatchButton;
    public FlyupText FlyupTextPrefab;
    public GameObject BonusButton;

    private UILogic UI { get; set; }

    public tk2dTextMesh NextBonusInText;
    public tk2dTextMesh CollectText;
    public tk2dTextMesh BonusText;
    public bool VideoUI;

    void Start()
    {
        UI = FindObjectOfType<UILogic>();
        CollectButton.OnClick += CollectButton_OnClick;
    }

    void OnEnable()
    {
        // Runs on every enable, so re-showing the lobby restarts the countdown and resets any
        // running bounce loop.
        StartCoroutine(BuildCollectionTimer());
    }

    void OnDestroy()
    {
        // Mirrors the subscription in Start so a destroyed lobby no longer receives clicks.
        CollectButton.OnClick -= CollectButton_OnClick;
    }

    // Sequence that handles the collection button during completion
    private Sequence CollectionButtonLoop { get; set; }

    private void CollectButton_OnClick()
    {
        User user = UserManager.Instance.User;

        // It wasn't available
        if (DateTime.Now - user.LastCollection <= TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
        {
            // Guards taps that land before the window has fully passed; uses <= so it agrees with
            // the timer loop, which only ends once elapsed time exceeds the duration.
            return;
        }

        // Collect bonus
        Resource collected = user.CollectBonus();
        // Saved right after collecting so a crash before the visuals still keeps the new
        // LastCollection and credits.
        UserManager.Instance.Save(true);

        // Begin the collection timer for next time
        StartCoroutine(BuildCollectionTimer());

        // They had a bonus
        if (collected != null)
        {
            // Play the audio
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

            // Stat
            StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "dailyBonus", collected.Count);

            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                { "playerLevel", user.Level.LevelNum.ToString() },
                { "credits", collected.Count.ToString() },
            };

            StatsManager.Instance.LogEvent("collectDailyBonus", data, false, 0L, true);

            // Show the coins fly
            if (CoinEmitter != null)
            {
                CoinEmitter.Emit(60, 3.0f, Rect.MinMaxRect(-50, 100, 50, 40));
            }

            // DailyBonusCreditBuff is treated as already included in collected.Count, so it is
            // subtracted to get the base grant shown in the first flyup.
            double bonusGrant = user.DailyBonusCreditBuff;

            // Add some general flyup text to show that free credits were gained
                        double grantedAmount = collected.Count - bonusGrant;
                        FlyupText flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
                        if (flyup != null)
                        {
                                flyup.Fire("+" + grantedAmount + " Credits", new Vector3(240.09535f, -164.8704f, 412));
                        }

            // Check VIP extra credit grants
            VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
            // The VIP percent applies to the base grant only, e.g. base 1000 at 0.1 gives an extra
            // 100, rounded to a whole credit.
            VIPTier currentVipTier = vipConfig.Tiers[user.CalculateVIPTier(vipConfig.Tiers)];

            double vipBonus = Math.Round(grantedAmount * currentVipTier.DailyBonusPercent);
            user.Credits += vipBonus;
            UserManager.Instance.Save(true);

            // Grant the VIP bonus if there is one, it's better just to add it to this if statement and keep it simple.
            bonusGrant += vipBonus;

                        // The second flyup combines the buff and the VIP extra, and is skipped
                        // when both are zero.
                        if (bonusGrant > 0)
                        {
                                FlyupText flyup2 = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
                                flyup2.Fire("+" + bonusGrant + " Bonus", new Vector3(240.09535f, -140, 412));                
                        }

            // Grant the win points on collect if the balance was low before collecting
            if (user.Credits - collected.Count - vipBonus < user.Level.LowBalanceThreshold0)
            {
                // Credits here already include the VIP extra, so the low-balance test takes off
                // both the collected amount and that extra.
                user.GrantWinPoints(user.Level.WinPointsOnCollect);
            }

            IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
            ChallengeManager.Instance.OnCollectHourly();

            // Update credits of the machine.
            if (this.UI != null && UI.CurrentSlotMachineUI != null)
            {
                // The machine UI keeps its own credit display and is not refreshed by the changes
                // above.
                UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);
            }
        }
    }
    
    private IEnumerator BuildCollectionTimer()
    {
        if (VideoUI)
        {
            if (BonusButton != null)
            {
                BonusButton.gameObject.SetActive(false);
            }
        }
        else
        {
            // Gray sprite marks the button as not yet collectable; the video layout hides its
            // bonus button instead.
            CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_gray");
        }

        NextBonusInText.gameObject.SetActive(true);
        CollectText.gameObject.SetActive(false);
        BonusText.gameObject.SetActive(false);

        // Kill any existing sequence
        if (CollectionButtonLoop != null)
        {
            // Killing and clearing the old loop stops a second coroutine from stacking another
            // bounce on the same transform.
            CollectionButtonLoop.Kill();
            CollectionButtonLoop = null;

            // Clean up our mess
            CollectButton.transform.localScale = Vector3.one;
            // The loop moves position relatively, so the button must be put back at its resting
            // position before a new loop starts.
            CollectButton.transform.localPosition = new Vector3(5.443512f, -6.63501f, 0);
        }
        
        User user = UserManager.Instance.User;
        // Watch for the time to pass
        while (DateTime.Now - user.LastCollection < TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
        {
            // Example: a 60 minute duration with 45 minutes elapsed leaves 15:00 to show.
            TimeSpan remaining = TimeSpan.FromMinutes(user.DailyBonusMinuteDuration) - (DateTime.Now - user.LastCollection);

            // Show the remaining time on the collect button
            WatchButton.gameObject.SetActive(false);
            CollectButton.gameObject.SetActive(true);
            CollectButton.GetComponentInChildren<tk2dTextMesh>().text = String.Format("{0:00}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
            CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();

            // Ticks once a second, enough for a seconds display without per-frame work.
            yield return new WaitForSeconds(1.0f);
        }

        // It's available, overlay an enable and reveal a regular collect behind it
        WatchButton.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(true);

        if (VideoUI)
        {
            if (BonusButton != null)
            {
                BonusButton.gameObject.SetActive(true);
            }
        }
        else
        {
            CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_green");

            // Loops(-1) repeats forever until the next BuildCollectionTimer kills it.
            CollectionButtonLoop = new Sequence(new SequenceParms().Loops(-1));
            // Relative moves up 15 then down 15 return the button to where it began each cycle,
            // then pause one second.
            CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 15, 0), true).Ease(EaseType.EaseOutCirc)));
            CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, -15, 0), true).Ease(EaseType.EaseInQuad)));
            CollectionButtonLoop.AppendInterval(1.0f);
            CollectionButtonLoop.Play();
        }

        CollectButton.GetComponentInChildren<tk2dTextMesh>().text = String.Empty;
        CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();

        NextBonusInText.gameObject.SetActive(false);
        CollectText.gameObject.SetActive(true);
        BonusText.gameObject.SetActive(true);

        yield return null;
    }
}
