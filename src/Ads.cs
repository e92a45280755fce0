/*
 * Shows a bottom banner ad unless the AdFree preference is set, and manages one rewarded video ad
 * whose reward restores the player's last level and score. The ad callbacks only set static flags,
 * while the AdLoop coroutine started in Start polls once a second and applies a finished reward
 * through HandleReward. ShowRewardedAd shows a loaded video, grants the reward directly after an
 * online "No fill" failure, and otherwise asks for another load.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

public class Ads : MonoBehaviour {
    public static BannerView BannerView;
    private static RewardBasedVideoAd _rewardBasedVideoAd;
    /// <summary>
    /// Set by the rewarded callback and consumed by AdLoop, so the reward lands within about a
    /// second of the event.
    /// </summary>
    private static bool _rewardVideoFinished;
    private readonly WaitForSeconds _adLoopDelay = new WaitForSeconds(1f);
    /// <summary>
    /// True only after a "No fill" failure while the device has a network; any later successful
    /// load resets it.
    /// </summary>
    public static bool RewardedFailedToLoad { get; private set; }
    /// <summary>
    /// Prevents overlapping LoadAd calls; both the loaded and failed handlers clear it, which
    /// allows the next request.
    /// </summary>
    private static bool _rewardVideoLoading = false;

    // Use this for initialization
    void Start() {
        var appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);

        _rewardBasedVideoAd = RewardBasedVideoAd.Instance;
        _rewardBasedVideoAd.OnAdRewarded += _rewardBasedVideoAd_OnAdRewarded;
        _rewardBasedVideoAd.OnAdClosed += _rewardBasedVideoAd_OnAdClosed;

        _rewardBasedVideoAd.OnAdFailedToLoad += RewardBasedVideoAdOnOnAdFailedToLoad;
        _rewardBasedVideoAd.OnAdLoaded += RewardBasedVideoAdOnOnAdLoaded;


        RequestRewardedVideo();
        StartCoroutine(AdLoop());
        // With AdFree set, no banner is made, so BannerView stays null.
        if (Helpers.GetBool("AdFree")) {
            return;
        }
        RequestBanner();
    }

    IEnumerator AdLoop() {
        while (true) {
            if (_rewardVideoFinished) {
                HandleReward();
            }
            // One cached WaitForSeconds is reused for every pass.
            yield return _adLoopDelay;
        }
    }

    private static void _rewardBasedVideoAd_OnAdRewarded(object sender, Reward e) {
        _rewardVideoFinished = true;
    }

    private static void _rewardBasedVideoAd_OnAdClosed(object sender, EventArgs e) {
        // Closing a video, rewarded or not, queues the next load.
        RequestRewardedVideo();
    }

    void RewardBasedVideoAdOnOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs adFailedToLoadEventArgs) {
        // Example: an offline failure leaves this false, so ShowRewardedAd only retries the load
        // instead of granting a free reward.
        RewardedFailedToLoad = Application.internetReachability != NetworkReachability.NotReachable &&
                               adFailedToLoadEventArgs.Message.Contains("No fill");
        _rewardVideoLoading = false;
    }

    void RewardBasedVideoAdOnOnAdLoaded(object sender, EventArgs eventArgs) {
        RewardedFailedToLoad = false;
        _rewardVideoLoading = false;
    }

    void RequestBanner() {
        var adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        BannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        var request = new AdRequest.Builder().Build();
        BannerView.LoadAd(request);
        BannerView.Show();
    }

    public static void ShowAds(bool show) {
        if (show) {
            // BannerView is null when AdFree skipped RequestBanner, so both branches do nothing
            // then.
            BannerView?.Show();
        }
        else {
            BannerView?.Hide();
        }
    }

    private static void RequestRewardedVideo() {
        if (_rewardVideoLoading) {
            return;
        }
        var adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

        _rewardVideoLoading = true;
        var request = new AdRequest.Builder().Build();
        _rewardBasedVideoAd.LoadAd(request, adUnitId);
    }

    public static void ShowRewardedAd() {
        if (_rewardBasedVideoAd.IsLoaded()) {
            _rewardBasedVideoAd.Show();
        }
        else if (RewardedFailedToLoad) {
            RequestRewardedVideo();
            HandleReward();
        }
        else {
            RequestRewardedVideo();
            Debug.Log("Still loading...");
        }
    }

    public static void HandleReward() {
        // Cleared first so AdLoop does not apply the same reward again.
        _rewardVideoFinished = false;
        Game.CurrentLevel = Game.LevelRestore.CurrentLevel;
        Game.Score = Game.LevelRestore.Score;
        Game.LevelRestore.RestoreUsed = true;
        SummeryWindow.HideWindow();
        Helpers.Task(Game.RefreshLevel(), Game.Mono, true);
    }
}
