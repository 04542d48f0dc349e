/*
 * Tests the store, ads and game-services features by driving the game with commands and checking
 * the captured log text, saved user data and the lists NativeClient records. Purchases are
 * declined unless UnityPurchasing.PayForTests is set. Several tests note the log's length first,
 * so only messages written afterwards are searched. GiveUp pauses and gives up a run to reach the
 * game-over panel, where One More is offered.
 */
using System.Linq;
using GooglePlayGames.Native;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using ZennoVia;

// One more, the no-ads purchase and restore, achievements and leaderboard, the interstitial.
public class StoreAdsTests : GameTest {
    void GiveUp() => Run("press Pause", "wait 0.5", "press GiveUpButton", "wait 2");

    [Fact]
    public void OneMoreWatchesTheVideoAndResumesTheClearedWaveWithFullHpOncePerRun() {
        StartRun();
        // Builds a FAST flower at cell 3 3, plays wave 1, lets 20 seconds pass for its clear, then
        // starts wave 2, so giving up ends a run with a saved clear behind it.
        Run("press PossiblePanel", "press CreateFastButton", "cell 3 3", "press BottomBackButton", "press PlayButton", "wait 20", "press PlayButton", "wait 1");
        GiveUp();
        // The run as saved at wave 1's clear, with its flower hurt.
        M_DataManager.Instance.dbData.flowerList[0].hp = 1;
        Run("press OneMoreButton", "wait 2");
        Assert.Contains("[Supersonic] rewarded video shown", log.ToString());
        Assert.Null(Game.Find("GameOverPanel"));
        // Resuming the saved clear puts the run back at Wave 2 instead of on the game-over panel.
        Assert.Contains("text WaveText: Wave 2", Game.Screen());
        // The flower hp set to 1 above comes back as FIRST_FLOWER_HP.
        Assert.Equal(SettingVar.FIRST_FLOWER_HP, Flowers()[0].hp);
        GiveUp();
        // A second game over in the same run leaves One More unpressable and grey.
        var oneMore = Game.Find("OneMoreButton").GetComponent<Button>();
        Assert.False(Game.Pressable(oneMore));
        Assert.Equal(Color.gray, oneMore.image.color);
    }

    [Fact]
    public void UnpaidPurchaseChangesNothingAndRestoreIsNotSupported() {
        Game.Boot();
        Run("wait 1", "press NoAdsButton", "wait 1");
        // The log length before the presses, so Substring sees only what they wrote.
        int before = log.ToString().Length;
        Run("press BuyNoAdsButton", "wait 1.5", "press RestoreButton");
        string text = log.ToString().Substring(before);
        // Without PayForTests the purchase fails as PaymentDeclined, the banner stays and
        // isBuyNoAds stays false.
        Assert.Contains("OnPurchaseFailed : PaymentDeclined", text);
        Assert.DoesNotContain("Banner hidden", text);
        Assert.False(M_DataManager.Instance.dbUser.isBuyNoAds);
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", text);
    }

    [Fact]
    public void PaidPurchaseSavesNoAdsHidesBannerAndOneMoreSkipsTheVideo() {
        Game.Boot();
        Run("wait 1", "press NoAdsButton", "wait 1");
        int before = log.ToString().Length;
        // The finally restores the flag even if the press throws, so purchases in other tests are
        // declined again.
        UnityPurchasing.PayForTests = true;
        try {
            Run("press BuyNoAdsButton");
        } finally {
            UnityPurchasing.PayForTests = false;
        }
        Run("wait 1.5");
        Assert.Contains("[Ads] Banner hidden", log.ToString().Substring(before));
        // Booting again checks that isBuyNoAds was saved and that the banner is hidden at start.
        Game.Boot();
        Run("wait 1");
        Assert.True(M_DataManager.Instance.dbUser.isBuyNoAds);
        Assert.Contains("hide banner", log.ToString());
        Run("press TitleStartButton", "wait 2", "press SkipButton", "wait 3", "press PlayButton", "wait 1");
        GiveUp();
        Run("press OneMoreButton", "wait 2");
        // With no-ads bought, One More resumes without a rewarded video yet still marks isSeenAds.
        Assert.DoesNotContain("rewarded video shown", log.ToString());
        Assert.Null(Game.Find("GameOverPanel"));
        Assert.True(M_DataManager.Instance.dbUser.isSeenAds);
    }

    [Fact]
    public void AchievementsAndLeaderboardButtonsShowTheirUIs() {
        // ShownUIs is static and keeps entries between tests, so it is emptied first for the exact
        // list check below.
        NativeClient.ShownUIs.Clear();
        Game.Boot();
        Run("wait 1", "press TitleAchievementButton", "press TitleRankingButton");
        // The order follows the two presses: achievements first, then the wave-ranking
        // leaderboard.
        Assert.Equal(new[] { "achievements", "leaderboard YOUR_LEADERBOARD_ID_WAVE_RANKING" }, NativeClient.ShownUIs);
    }

    [Fact]
    public void TenthWaveClearShowsTheInterstitialAndReportsTheWaveAchievement() {
        StartRun();
        Run("press PossiblePanel", "press CreateBackButton", "cell 3 3", "press CreatePoisonButton", "cell 2 4", "press CreateSplashButton", "cell 4 4",
            "press BottomBackButton", "press PlayButton", "wait 20");
        // Saving the run at wave 9 and booting again makes the stage resume there, one clear
        // before the tenth.
        M_DataManager.Instance.dbData.wave = 9;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE, null, M_DataManager.Instance.dbData);
        NativeClient.ReportedProgress.Clear();
        Game.Boot();
        Run("wait 3");
        Assert.Contains("text WaveText: Wave 9", Game.Screen());
        Assert.DoesNotContain("Interstitial shown", log.ToString());
        // Forty seconds for wave 9 to clear; reaching Wave 10 must show the interstitial and
        // report the over-10 achievement at 100 percent.
        Run("press PlayButton", "wait 40");
        Assert.Contains("text WaveText: Wave 10", Game.Screen());
        Assert.Contains("[Ads] Interstitial shown", log.ToString());
        Assert.Contains(("YOUR_ACHIEVEMENT_ID_OVER_10_WAVE", 100.0), NativeClient.ReportedProgress);
    }
}
