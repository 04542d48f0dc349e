// Scene 0 (title) as the host builds it: the persistent managers, the UI canvas the scripts look up, and the title art.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Host;

public static class Scene0
{
    /// <summary>
    /// Game.Boot sets this to the local server's URL. While it is null, the manager keeps its own
    /// GetDataURL.
    /// </summary>
    public static string CrossMarketingUrl;

    /// <summary>
    /// The order here is the flower index passed to ClickPickFlower and used to build names. Index
    /// 3, for example, gives CreateSplashButton, SplashFlowerCreateButton and
    /// CreateSplashWaterText.
    /// </summary>
    static readonly string[] Kinds = { "Fast", "Back", "Poison", "Splash", "Aggro", "Line" };
    /// <summary>
    /// Each name must be a public field of M_SoundManager. Build fills that field with an
    /// AudioSource on a child object of the same name. A name with no matching field makes GetField
    /// return null, and SetValue then throws.
    /// </summary>
    static readonly string[] Sounds = { "BGM", "click", "click2", "bugHit", "bugKill", "flowerHeal", "flowerUpgrade",
        "flowerCreate", "flowerThrow", "flowerDie", "breakSound", "gameOver" };
    /// <summary>
    /// Full is the whole 720 x 1280 screen and Mid is its centre. A panel placed at Mid with size
    /// Full covers the screen exactly. Small is the common button size.
    /// </summary>
    static readonly Vector2 Full = new Vector2(720, 1280);
    static readonly Vector2 Mid = new Vector2(360, 640);
    static readonly Vector2 Small = new Vector2(120, 100);

    public static void Build()
    {
        // The managers' root is kept across loads by M_GameManager.Awake; a rebuilt copy removes itself.
        var root = new GameObject("M_GameManager").transform;
        Make("M_EventManager", root, Vector3.zero, typeof(M_EventManager));
        Make("M_DataManager", root, Vector3.zero, typeof(M_DataManager));
        var sound = Make("M_SoundManager", root, Vector3.zero, typeof(M_SoundManager)).GetComponent<M_SoundManager>();
        foreach (string s in Sounds)
        {
            // The sound objects hang under M_SoundManager, so they go wherever the managers' root
            // goes.
            typeof(M_SoundManager).GetField(s).SetValue(sound, Make(s, sound.transform, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>());
        }
        // These three managers are built as roots, outside the managers' root. They are the three
        // types whose static created flags Game.ResetStatics clears.
        var ads = Make("ADSManager", null, Vector3.zero, typeof(ADSManager), typeof(GoogleAnalyticsV3));
        // The ads manager is given the analytics component that sits on its own object.
        ads.GetComponent<ADSManager>().analytics = ads.GetComponent<GoogleAnalyticsV3>();
        Make("SocialPlatformManager", null, Vector3.zero, typeof(SocialPlatformManager));
        var iap = Make("IapManager", null, Vector3.zero, typeof(IapManager)).GetComponent<IapManager>();
        // The store offers one product, the non-consumable "no_ads", and only on the Android list;
        // the iOS list is empty. Its success event is wired to hide the banner once the UI manager
        // exists.
        var noAds = new IapManager.IapItem { id = "no_ads", productType = ProductType.NonConsumable, OnPurchaseSuccess = new UnityEvent() };
        iap.android = new[] { noAds };
        iap.ios = new IapManager.IapItem[0];
        root.gameObject.AddComponent<M_GameManager>();
        var ui = Make("M_UIManager", root, Vector3.zero).AddComponent<M_UIManager>();
        noAds.OnPurchaseSuccess.AddListener(ui.hideBanner);
        Make("UniShare", root, Vector3.zero, typeof(UniShare));
        // The UI canvas and the cross-marketing objects are built under the managers' root, so
        // they stay and go with it.
        Canvas(ui, root);
        CrossMarketing(root);

        // An orthographic size of 6.4 makes the view 12.8 units tall; on 1280 pixels that is 100
        // px per world unit.
        var cam = Make("Main Camera", null, new Vector3(0, 0, -10), typeof(Camera));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().orthographicSize = 6.4f;

        Make("O_TitleBack", null, Vector3.zero, typeof(SpriteRenderer), typeof(O_TitleBack)).GetComponent<SpriteRenderer>().sprite = Blank("TitleBack");
        var flower = Make("O_TitleFlower", null, new Vector3(0, -2, 0), typeof(SpriteRenderer), typeof(O_TitleFlower));
        flower.GetComponent<SpriteRenderer>().sprite = Blank("TitleFlower");
        flower.GetComponent<O_TitleFlower>().move1Angle = 8;
        flower.GetComponent<O_TitleFlower>().move2Angle = -4;
        // TitleCanvas has no parent, so unlike the managers' root it belongs to this one build of
        // the title.
        var titleCanvas = Ui("TitleCanvas", null, Mid, Full);
        Img("O_TitleName", titleCanvas.transform, new Vector2(360, 1000), new Vector2(600, 200)).gameObject.AddComponent<O_TitleName>();
    }

    // Kept with the managers: a copy in the reloaded title would find the fetch already done (checkLogin).
    static void CrossMarketing(Transform root)
    {
        var cm = Make("CrossMarketingManager", root, Vector3.zero).AddComponent<CrossMarketingManager>();
        if (CrossMarketingUrl != null)
        {
            cm.GetDataURL = CrossMarketingUrl;
        }
        // A full-screen image with zero alpha: it is transparent but still spans the screen. It
        // becomes crossCanvas and starts inactive (see the end of this method), so Press and
        // Screen ignore its buttons until something activates it.
        var canvas = Img("PromotionPanel", cm.transform, Mid, Full);
        canvas.color = new Color(0, 0, 0, 0);
        cm.crossCanvas = canvas.gameObject;
        cm.img = Ui("PromotionImage", canvas.transform, new Vector2(360, 700), new Vector2(400, 600), typeof(RawImage)).GetComponent<RawImage>();
        Btn("GoMarketButton", canvas.transform, new Vector2(360, 300), new Vector2(300, 100), cm.GoMarket);
        Btn("PromotionCloseButton", canvas.transform, new Vector2(600, 1050), Small, cm.UIOut);
        canvas.gameObject.SetActive(false);
    }

    static void Canvas(M_UIManager ui, Transform root)
    {
        ui.BGMOnSprite = Blank("BGMOn");
        ui.BGMOffSprite = Blank("BGMOff");
        ui.EffectOnSprite = Blank("EffectOn");
        ui.EffectOffSprite = Blank("EffectOff");
        // The arrays hold blank sprites whose names carry the index, GaugeColor0 to GaugeColor5,
        // so Look shows which entry a renderer is using.
        ui.flowerGaugeColor = Blanks("GaugeColor", 6);
        ui.guideImage = Blanks("Guide", 6);
        ui.lvSprite = Blanks("Lv", 5);
        ui.motherHpSprite = Blank("MotherHp");
        ui.flowerBottomDamageSprite1 = Blanks("DamageA", 5);
        ui.flowerBottomDamageSprite2 = Blanks("DamageB", 5);
        // The inactive shelf keeps the gauge template out of play. Parenting it under the
        // managers' root keeps the template alive whenever the managers are kept.
        var shelf = Shelf("Prefabs");
        shelf.SetParent(root, false);
        // In the gauge template, the 86 x 12 bar sits inside the 90 x 16 back with 2 px to spare
        // on each side. The level icon at x -50 sits just past the back's left edge at -45.
        var gauge = Ui("Gauge", shelf, Vector2.zero, new Vector2(90, 16)).transform;
        Img("GaugeBack", gauge, Vector2.zero, new Vector2(90, 16));
        Img("GaugeBar", gauge, Vector2.zero, new Vector2(86, 12));
        Img("GaugeLv", gauge, new Vector2(-50, 0), new Vector2(20, 20));
        ui.gaugePref = gauge.gameObject;

        var c = Ui("UICanvas", root, Mid, Full).transform;

        var title = Ui("TitlePanel", c, Mid, Full).transform;
        Label("TitleWaveText", title, new Vector2(360, 760), "");
        Btn("TitleStartButton", title, new Vector2(360, 560), new Vector2(300, 120), ui.ClickRestart);
        // Both sound buttons start with their On sprites.
        Btn("MusicSoundButton", title, new Vector2(260, 400), Small, ui.ClickBGMControl).image.sprite = ui.BGMOnSprite;
        Btn("EffectSoundButton", title, new Vector2(460, 400), Small, ui.ClickEffectControl).image.sprite = ui.EffectOnSprite;
        // ClickInApp(true) opens the in-app panel from the title. InAppCloseButton further down
        // passes false.
        Btn("NoAdsButton", title, new Vector2(100, 250), Small, () => ui.ClickInApp(true));
        Btn("TitleRankingButton", title, new Vector2(230, 250), Small, ui.ClickLeaderBoard);
        Btn("TitleAchievementButton", title, new Vector2(360, 250), Small, ui.ClickAchivements);
        Btn("LikeButton", title, new Vector2(490, 250), Small, ui.ClickLike);
        Btn("RateButton", title, new Vector2(620, 250), Small, ui.ClickStar);
        // Four cannon buttons at x 180, 300, 420 and 540. k copies i because the lambdas would
        // otherwise share the loop variable, and every button would call ClickChangeCannon(4).
        for (int i = 0; i < 4; i++)
        {
            int k = i;
            Btn("CannonButton" + k, title, new Vector2(180 + 120 * k, 120), Small, () => ui.ClickChangeCannon(k));
        }

        var game = Ui("InGamePanel", c, Mid, Full).transform;
        // A transparent button over the play field. Centred at y 700 and 1000 tall, it spans y 200
        // to 1200, between the bottom panel's top edge at 192 and the top bar at 1220.
        Btn("PossiblePanel", game, new Vector2(360, 700), new Vector2(720, 1000), ui.PossibleClick).image.color = new Color(1, 1, 1, 0);
        Ui("GaugeParentPanel", game, Mid, Full);
        Label("Best", game, new Vector2(110, 1220), "");
        Label("WaveText", game, new Vector2(360, 1220), "");
        Label("WaterText", game, new Vector2(540, 1220), "");
        Btn("Pause", game, new Vector2(660, 1220), Small, ui.ClickPause);

        var bottom = Img("BottomPanel", game, new Vector2(360, 96), new Vector2(720, 192)).transform;
        // Six buttons 120 wide at x 60, 180, ..., 660 tile the full 720 width.
        for (int i = 0; i < 6; i++)
        {
            int k = i;
            var b = Btn("Create" + Kinds[k] + "Button", bottom, new Vector2(60 + 120 * k, 110), Small, () => ui.ClickPickFlower(k)).transform;
            // Each create button holds a frame image, the frame holds the flower picture, and the
            // water-cost label starts at "50".
            Img(Kinds[k] + "FlowerCreateButton", Img("Create" + Kinds[k] + "Frame", b, new Vector2(60 + 120 * k, 110), Small).transform, new Vector2(60 + 120 * k, 110), Small);
            Label("Create" + Kinds[k] + "WaterText", b, new Vector2(60 + 120 * k, 40), "50");
        }
        Btn("PlayButton", game, new Vector2(640, 260), Small, ui.ClickStartGame);
        // Play, Fast, BottomBack and TutorialFast share the point (640, 260). Which of them a
        // player sees depends on which are active. The Fast button toggles: it cancels fast mode
        // while isFast is set and starts it otherwise.
        Btn("FastButton", game, new Vector2(640, 260), Small, () =>
        {
            if (M_GameManager.Instance.isFast) ui.ClickFastCancel(); else ui.ClickFast();
        });
        Btn("BottomBackButton", game, new Vector2(640, 260), Small, ui.ClickBack);
        Img("TutorialFastButton", game, new Vector2(640, 260), Small);

        var select = Img("FlowerSelectPanel", game, new Vector2(360, 300), new Vector2(720, 180)).transform;
        // Each cost label hangs under its button, so it shows and hides with that button.
        Label("FlowerUpgradeText", Btn("FlowerUpgradeButton", select, new Vector2(120, 300), Small, ui.ClickFlowerUpgrade).transform, new Vector2(120, 260), "0");
        Label("FlowerHealText", Btn("FlowerHealButton", select, new Vector2(280, 300), Small, ui.ClickFlowerHeal).transform, new Vector2(280, 260), "0");
        Btn("FlowerSellButton", select, new Vector2(440, 300), Small, ui.ClickFlowerSell);
        Btn("FlowerMoveButton", select, new Vector2(600, 300), Small, ui.ClickFlowerMove);
        var mother = Img("MotherSelectPanel", game, new Vector2(360, 300), new Vector2(720, 180)).transform;
        Label("MotherHealText", Btn("MotherHealButton", mother, new Vector2(240, 300), Small, ui.ClickMotherHeal).transform, new Vector2(240, 260), "0");
        Label("AllHealText", Btn("AllHealButton", mother, new Vector2(480, 300), Small, ui.ClickAllHeal).transform, new Vector2(480, 260), "0");

        var sell = Ui("SellPanel", game, Mid, Full).transform;
        Img("SellBackImage", sell, Mid, new Vector2(500, 400));
        Label("SellText", sell, new Vector2(360, 760), "Sell?");
        Img("SellWaterImage", sell, new Vector2(300, 660), new Vector2(60, 60));
        Label("SellPriceText", sell, new Vector2(400, 660), "0");
        Label("SellYesText", Btn("SellYesButton", sell, new Vector2(260, 540), Small, ui.ClickSellYes).transform, new Vector2(260, 540), "Yes");
        Label("SellNoText", Btn("SellNoButton", sell, new Vector2(460, 540), Small, ui.ClickSellNo).transform, new Vector2(460, 540), "No");

        // The guide panel is itself a full-screen button, so a tap anywhere on it calls
        // ClickGuide.
        var guide = Btn("GuidePanel", game, Mid, Full, ui.ClickGuide).transform;
        Img("GuideImageTopChild", Ui("GuideImageTop", guide, new Vector2(360, 900), new Vector2(400, 200)).transform, new Vector2(360, 900), new Vector2(400, 200));
        Img("GuideImageBottomChild", Ui("GuideImageBottom", guide, new Vector2(360, 500), new Vector2(400, 200)).transform, new Vector2(360, 500), new Vector2(400, 200));

        var clear = Ui("WaveClearPanel", game, Mid, Full).transform;
        Img("WaveClearImage", clear, Mid, new Vector2(720, 200));
        Label("WaveClearText", clear, Mid, "");

        var tutorial = Ui("TutorialPanel", game, Mid, Full).transform;
        Img("FingureImage", Btn("FingureObject", tutorial, Mid, Small, ui.OnNextTutorial).transform, Mid, Small);
        Btn("SkipButton", tutorial, new Vector2(620, 1120), Small, ui.ClickTutorialSkip);

        // The pause buttons start at x -360, one screen width to the left of the screen. They run
        // down y 900, 770, 640, 510 and 380.
        var pause = Img("PausePanel", game, Mid, Full).transform;
        // The action and name arrays pair up by index. Index 2, for example, gives
        // PauseRestartButton calling ClickRestart.
        UnityAction[] pauseActions = { ui.ClickPause, ui.ClickHowTo, ui.ClickRestart, ui.ClickGiveUp, ui.ClickTitle };
        string[] pauseNames = { "ResumeButton", "HowToButton", "PauseRestartButton", "GiveUpButton", "PauseTitleButton" };
        for (int i = 0; i < 5; i++)
        {
            Btn(pauseNames[i], pause, new Vector2(-360, 900 - 130 * i), new Vector2(300, 110), pauseActions[i]);
        }

        var over = Ui("GameOverPanel", game, Mid, Full).transform;
        Img("GameOverLayer", over, Mid, Full);
        // The result board starts at y 2000, above the screen's top edge at 1280, and its children
        // at 1800 to 2100 sit with it. Home, OneMore, Share, Ranking and Achievement start below
        // the screen at y -300 and -500.
        var board = Img("ResultBoard", over, new Vector2(360, 2000), new Vector2(500, 500)).transform;
        Label("WaveResultScore", board, new Vector2(360, 2100), "");
        Label("BestResultScore", board, new Vector2(360, 2020), "");
        Btn("CreditButton", board, new Vector2(560, 1800), Small, () => ui.ClickCreditActive(true));
        Btn("RestartButton", board, new Vector2(360, 1800), Small, ui.ClickRestart);
        Btn("HomeButton", over, new Vector2(160, -300), Small, ui.ClickTitle);
        Btn("OneMoreButton", over, new Vector2(360, -300), new Vector2(200, 100), ui.ClickOneMore);
        Btn("ShareButton", over, new Vector2(560, -300), Small, ui.ClickShare);
        Btn("RankingButton", over, new Vector2(260, -500), Small, ui.ClickLeaderBoard);
        Btn("AchievementButton", over, new Vector2(460, -500), Small, ui.ClickAchivements);
        // The credit panel is a full-screen button that closes the credits with
        // ClickCreditActive(false).
        Btn("CreditPanel", game, Mid, Full, () => ui.ClickCreditActive(false));

        // Like the pause buttons, the in-app buttons start off-screen at x -360.
        var inApp = Img("InAppPanel", c, Mid, Full).transform;
        Btn("BuyNoAdsButton", inApp, new Vector2(-360, 800), new Vector2(300, 110), ui.ClickBuyNoAds);
        Btn("RestoreButton", inApp, new Vector2(-360, 660), new Vector2(300, 110), ui.ClickRestore);
        Btn("InAppCloseButton", inApp, new Vector2(-360, 520), new Vector2(300, 110), () => ui.ClickInApp(false));

        // An empty full-screen object with nothing on it but its RectTransform.
        Ui("CrossMargetingPanel", c, Mid, Full);

        var exit = Img("ExitPanel", c, Mid, Full).transform;
        Img("ExitImage", exit, Mid, new Vector2(500, 300));
        Label("ExitText", exit, new Vector2(360, 700), "Exit the game?");
        Label("YesText", Btn("YesButton", exit, new Vector2(260, 580), Small, ui.ClickExitYes).transform, new Vector2(260, 580), "Yes");
        Label("NoText", Btn("NoButton", exit, new Vector2(460, 580), Small, ui.ClickExitNo).transform, new Vector2(460, 580), "No");

        Img("LogoPanel", c, Mid, Full);
    }
}
