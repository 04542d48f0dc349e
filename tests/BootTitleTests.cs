/*
 * Boots the game in-process through GameTest and drives it with text commands, then checks the
 * scene (objects found by name, their images and texts) or the console log that the base class
 * captures. Several tests boot twice in one save folder, so a value written during the first boot
 * (best score, mute, no-ads, launch count) is checked as the second boot reads it back. Log checks
 * that concern only a later boot take a mark, the log's length just before that boot, and read
 * from there on.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZennoVia;

// Boot, the title screen and its buttons (sound, banner, promotion, links), the exit dialog.
public class BootTitleTests : GameTest {
    /// <summary>
    /// Posts with a null sender; the data manager's listener takes the param as the new value, so
    /// UPDATE_BEST_SCORE with 7 later shows as "Wave 7".
    /// </summary>
    static void Post(EnumList.EVENT_TYPE type, object param) {
        M_EventManager.Instance.PostNotification(type, null, param);
    }

    // What the game logged since the mark.
    string LogSince(int mark) => log.ToString().Substring(mark);
    /// <summary>
    /// Takes the last banner line, so a banner that was shown and then hidden reads as hidden; Trim
    /// drops a trailing carriage return, and Last throws when no banner line was logged.
    /// </summary>
    static string LastBanner(string logged) => logged.Split('\n').Last(l => l.StartsWith("[Ads] Banner ")).Trim();

    [Fact]
    public void BootLoadsUserDataShowsBannerByNoAdsAndOpensTitleOrSavedStage() {
        Game.Boot();
        Run("wait 1.5");
        Assert.NotNull(Game.Find("TitlePanel"));
        // A fresh save opens the title, so no grid object has been built.
        Assert.Null(GameObject.Find("O_SetGrid"));
        Assert.Equal("[Ads] Banner shown", LastBanner(log.ToString()));

        // A no-ads purchase, written through the data manager's own events (a boot into a saved run's
        // stage: GridTests.ANewStartAfterAWaveClearContinuesTheSavedRun).
        Post(EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS, true);
        // The mark is taken after the post and before the second boot, so LogSince never sees the
        // first boot's "shown" line.
        int mark = log.ToString().Length;
        Game.Boot();
        Run("wait 1.5");
        Assert.True(M_DataManager.Instance.dbUser.isBuyNoAds);
        Assert.Contains("hide banner", LogSince(mark));
        Assert.Equal("[Ads] Banner hidden", LastBanner(LogSince(mark)));
    }

    [Fact]
    public void TitleFadesLogoPlaysBgmShowsBestWaveAndAnimatesArt() {
        Game.Boot();
        // A short first boot lets the best score be posted and saved before the second boot reads
        // it.
        Run("wait 0.1");
        Post(EnumList.EVENT_TYPE.UPDATE_BEST_SCORE, 7);
        Game.Boot();
        Run("wait 1.25");
        float logo = Game.Find("LogoPanel").GetComponent<Image>().color.a;
        // At 1.25 s the logo is mid-fade: strictly between transparent and opaque.
        Assert.InRange(logo, 0.01f, 0.99f);
        Run("wait 0.5");
        // By 1.75 s the fade is over and the logo panel is gone.
        Assert.Null(Game.Find("LogoPanel"));
        Assert.True(M_SoundManager.Instance.BGM.isPlaying);
        Assert.Equal("Wave 7", Text("TitleWaveText"));

        // The flower sways; logo and back flicker once about 4 s after they start.
        Assert.NotEqual(0f, Game.Find("O_TitleFlower").transform.eulerAngles.z);
        var name = Game.Find("O_TitleName").GetComponent<Image>();
        var back = Game.Find("O_TitleBack").GetComponent<SpriteRenderer>();
        // Start at full alpha, so the lowest value over the sampled frames gives the depth of the
        // flicker.
        float nameMin = 1, backMin = 1;
        Run("wait 2.1");
        for (int i = 0; i < 30; i++) {
            Engine.Frame();
            nameMin = Math.Min(nameMin, name.color.a);
            backMin = Math.Min(backMin, back.color.a);
        }
        // The title name dips further than the back image.
        Assert.InRange(nameMin, 0.69f, 0.9f);
        Assert.InRange(backMin, 0.94f, 0.99f);
    }

    [Fact]
    public void SoundButtonsMuteAndTheMuteIsKeptAcrossRestarts() {
        Game.Boot();
        Run("wait 1.5", "press MusicSoundButton", "press EffectSoundButton");
        Assert.Equal("BGMOff", Game.Find("MusicSoundButton").GetComponent<Image>().sprite.name);
        Assert.True(M_SoundManager.Instance.BGM.mute);
        // Booting again reads both mutes back from the save.
        Game.Boot();
        Run("wait 1.5");
        Assert.True(M_SoundManager.Instance.BGM.mute);
        Assert.True(M_SoundManager.Instance.click.mute);
        Assert.Equal("BGMOff", Game.Find("MusicSoundButton").GetComponent<Image>().sprite.name);
        Assert.Equal("EffectOff", Game.Find("EffectSoundButton").GetComponent<Image>().sprite.name);
        // The button toggles: a second press unmutes and brings back the BGMOn sprite.
        Run("press MusicSoundButton");
        Assert.False(M_SoundManager.Instance.BGM.mute);
        Assert.Equal("BGMOn", Game.Find("MusicSoundButton").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void PromotionIsFetchedAndShownOnTheSixthLaunch() {
        // Five launches show no promotion; the launch count lasts across boots because the save
        // folder is kept for the whole test.
        for (int launch = 1; launch <= 5; launch++) {
            Game.Boot();
            Run("wait 0.5");
            Assert.Null(Game.Find("PromotionPanel"));
        }
        Game.Boot();
        // The promotion waits on a fetch that runs in real time, so the loop is bounded by
        // wall-clock milliseconds, at most 5 s, not by game waits.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (Game.Find("PromotionPanel") == null && clock.ElapsedMilliseconds < 5000) {
            Run("wait 0.1");
        }
        // On failure the whole captured log is the message.
        Assert.True(Game.Find("PromotionPanel") != null, log.ToString());
        Assert.NotNull(Game.Find("PromotionImage").GetComponent<RawImage>().texture);
        Run("press GoMarketButton");
        // Opening a link only writes it to the log, so the URL is checked there.
        Assert.Contains("Application.OpenURL " + CrossMarketingServer.MarketUrl, log.ToString());
        Run("press PromotionCloseButton");
        Assert.Null(Game.Find("PromotionPanel"));
    }

    [Fact]
    public void EscapeOpensTheExitDialogYesClosesItNoQuits() {
        Game.Boot();
        Run("wait 1.5", "key Escape", "wait 0.3");
        Assert.NotNull(Game.Find("ExitPanel"));
        // Yes dismisses the dialog and stays in the game; only No logs Application.Quit.
        Run("press YesButton", "wait 0.3");
        Assert.Null(Game.Find("ExitPanel"));
        Assert.DoesNotContain("Application.Quit", log.ToString());
        Run("key Escape", "wait 0.3", "press NoButton");
        Assert.Contains("Application.Quit", log.ToString());
    }

    [Fact]
    public void LikeRateOpenUrlsCreditsToggleAndShareIsRequested() {
        Game.Boot();
        Run("wait 1.5", "press LikeButton", "press RateButton");
        Assert.Contains("Application.OpenURL https://www.facebook.com/taltatix/", log.ToString());
        Assert.Contains("Application.OpenURL market://details?id=com.example.Flowar", log.ToString());
        // The credit and share buttons are reached after a run is started, its tutorial skipped,
        // then paused and given up.
        Run("press TitleStartButton", "wait 2", "press SkipButton", "wait 3",
            "press Pause", "wait 0.5", "press GiveUpButton", "wait 2", "press CreditButton");
        Assert.NotNull(Game.Find("CreditPanel"));
        // Pressing the credit panel itself closes it.
        Run("press CreditPanel");
        Assert.Null(Game.Find("CreditPanel"));
        Run("press ShareButton");
        Assert.Contains("[UniShare] screenshot share requested", log.ToString());
    }

    // Escape's order of layers: the purchase panel on the title; in a wave the pause panel before the
    // dialog; the open dialog before anything else; a pause left through its Title button is no layer
// (and the title's reload leaves one UI manager).
    [Fact]
    public void EscapeClosesTheTopmostLayerFirst() {
        StartRun();
        // With the pause panel open, the first Escape closes only that panel; the exit dialog does
        // not open on the same press.
        Run("press PlayButton", "wait 0.5", "press Pause", "wait 0.5", "key Escape", "wait 0.5");
        Assert.Null(Game.Find("PausePanel"));
        Assert.Null(Game.Find("ExitPanel"));
        Run("key Escape", "wait 0.3");
        Assert.NotNull(Game.Find("ExitPanel"));
        // Escape with the dialog open closes it again.
        Run("key Escape", "wait 0.3");
        Assert.Null(Game.Find("ExitPanel"));

        Run("press Pause", "wait 0.5", "press PauseTitleButton", "wait 2", "key Escape", "wait 0.3");
        Assert.NotNull(Game.Find("TitlePanel"));
        Assert.NotNull(Game.Find("ExitPanel"));
        Assert.Single(Engine.AllGameObjects().Where(g => g != null && g.GetComponent<M_UIManager>() != null));

        Game.Boot();
        Run("wait 1.5", "press NoAdsButton", "wait 0.5", "key Escape", "wait 0.6");
        Assert.Null(Game.Find("InAppPanel"));
        Assert.Null(Game.Find("ExitPanel"));
    }
}
