/*
 * Runs the whole game UI as a scene singleton. Awake finds every panel, text and button by name;
 * after that the class reacts to M_EventManager events through OnEvent and to button clicks
 * through the public Click methods. It tracks the run's water, wave, mother HP and the creation
 * price of each flower kind, writes them to texts, and enables or greys the create, upgrade and
 * heal buttons from those numbers. Flowers with a gauge are keyed by their GameObject in two
 * dictionaries, one mapping to a grid point and one to a screen-space HP gauge, and flower events
 * add, move, update and remove entries in both. Edit mode, pause, fast speed and the tutorial
 * coroutine work by changing Time.timeScale and DOTween.timeScale, so most panel tweens run on
 * unscaled time, while saving, scene changes and game state are requested by posting events.
 */
using Gamelogic.Grids2;
using System.Collections;
using System.Collections.Generic;
using ZennoVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ZennoVia.EnumList;

/// <summary>
/// <para>
/// M_UIManager.cs
/// - UI를 조절해주는 클래스
/// - 게임매니저나 UI 이벤트함수는 다 이쪽에 연결하여 사용한다
/// </para>
/// </summary>
public class M_UIManager : MonoBehaviour, IEventListener
{
    #region 상수
    /// <summary>
    /// Water cost of the next upgrade for nowSelectFlower. OnSelectFlower sets it from
    /// FLOWER_UPGRADE_WATER and OnUpgradeWaterText subtracts it from water, so a selection must set
    /// it before an upgrade is paid for.
    /// </summary>
    private int nowUpgradeWater;
    /// <summary>
    /// Water needed to heal the selected flower to full HP. OnSelectFlower computes it and
    /// ClickFlowerHeal spends it; it is clamped at 0, so a flower at or above full HP costs
    /// nothing.
    /// </summary>
    private int nowHealWater;
    /// <summary>
    /// The run's water balance. Adding, spending, selling and healing all change it and rewrite
    /// waterText, and SpendWaterSendCreate compares it with every creation price to grey out create
    /// buttons the player cannot afford.
    /// </summary>
    private int water;
    /// <summary>
    /// Wave number last reported by RENEW_WAVE or loaded in OnInitGame. It drives the tenth-wave
    /// water bonus and interstitial, the best-score comparison and the value saved on wave clear.
    /// </summary>
    private int wave;
    #endregion 상수

    #region 자동 배열 변수 및 다중 참조 변수
   
    /// <summary>
    /// Hidden while the wave clear banner plays and shown again when WavePanelActive finishes.
    /// </summary>
    private GameObject possiblePanel;
    private GameObject pauseButton;
    private GameObject crossMarketingPanel;
    
    private GameObject fingurePanel;
    private GameObject fingureObject;
    public GameObject tutorialFastButton;
    private GameObject playButton;
    private GameObject fastButton;
    private GameObject backButton;
    private GameObject logoPanel;
    private GameObject guidePanel;
    private Image logoPanelImage;
    private GameObject inGamePanel;
    private GameObject titlePanel;
    private GameObject gameOverPanel;
    private GameObject pausePanel;
    private GameObject inAppPanel;
    private Image pausePanelImage;
    private Image inAppPanelImage;
    private GameObject flowerSelectPanel;
    private GameObject motherSelectPanel;
    private GameObject waveClearPanel;
    private Image waveClearImage;
    private Text waveClearText;
    private GameObject gaugeParentPanel;
    private Image gameOverLayer;
    private Text waveText;
    public Text waterText;
    private Text best;
    public UniShare uniShare;

    private Text titleWaveText;
    private Text waveResultScore;
    private Text bestResultScore;
    private Button homeButton;
    private Button oneMoreButton;
    private Button shareButton;
    private Button rankingButton;
    private Button achievementButton;

    private Text flowerUpgradeText;
    private Text flowerHealText;
    private Button flowerUpgradeButton;
    private Button flowerHealButton;
    private Text allHealText;
    private Text motherHealText;
    private Button allHealButton;
    private Button motherHealButton;

    /// <summary>
    /// Set by Reward and cleared by OnSetLoadFlower, which refills every loaded flower to full HP
    /// once when it sees the flag.
    /// </summary>
    private bool isOneMoreTime;
    /// <summary>
    /// isInApp, isExit and isPause record which overlay is open, and Update reads them to decide
    /// what the Escape key closes.
    /// </summary>
    private bool isInApp;
    private bool isExit;
    private bool isPause;
    /// <summary>
    /// True while the placement grid is open with Time.timeScale at 0. ClickEdit, PossibleClick,
    /// ClickBack, ClickStartGame and ClickPause read it to choose between entering edit mode,
    /// leaving it, or keeping gameplay paused.
    /// </summary>
    private bool isEdit;
    private bool isHowTo;
    /// <summary>
    /// Set when the Logo coroutine starts fading the logo. OnInitGame and OnInitGameTitle hide the
    /// logo only after this is true.
    /// </summary>
    private bool isLogoSeen;
    /// <summary>
    /// False until the first tutorial clear. TutorialPanelActive uses it to tell the first clear,
    /// which shows "1/2", from the second, which ends the tutorial and reloads the scene.
    /// </summary>
    private bool isAllTutorialComplete;
    /// <summary>
    /// Set in Start from the saved isFirst flag, inverted. OnInitGame's tutorial branch posts it
    /// back, inverted again, as UPDATE_IS_FIRST.
    /// </summary>
    private bool isCompleteTutorial;
    /// <summary>
    /// Step the Tutorial coroutine runs next. The value 0 means wait: each step sets it to 0 after
    /// running, OnNextTutorial later sets the next step number, and 26 ends the loop.
    /// </summary>
    private int tutorialIndex = 1;
    /// <summary>
    /// Remembers the last step reached while tutorialIndex sits at 0. OnNextTutorial increments
    /// this value and copies it into tutorialIndex to release the next step.
    /// </summary>
    private int tmpTutorialIndex = 1;
    /// <summary>
    /// Filled from the first five children of pausePanel in AfterAwake, in order; the Pause
    /// coroutine slides them in and out in that order.
    /// </summary>
    GameObject[] pausePanelButton = new GameObject[5];
    GameObject[] InAppPanelButton = new GameObject[3];
    /// <summary>
    /// Six game-over pieces taken from gameOverPanel children 1 to 6 in Start, skipping child 0.
    /// firstGameOverImage keeps their start positions so OnInitGame and Reward can put them back
    /// after GameOver moves them to the centre.
    /// </summary>
    RectTransform[] gameOverImage = new RectTransform[6];
    Vector3[] firstGameOverImage = new Vector3[6];
    /// <summary>
    /// Create-bar icons in the order looked up in AfterAwake. The code indexes this array, the
    /// parent buttons, the prices, the counts and the price texts by (int)CANNON_KIND, so that
    /// order has to match the enum.
    /// </summary>
    Image[] flowerCreateButton = new Image[6];
    Button[] flowerCreateParentButton = new Button[6];
    /// <summary>
    /// Gauge fill sprite for each kind index. OnDamageGauge also uses index 5 as the low-HP or
    /// tutorial-damage fill.
    /// </summary>
    public Sprite[] flowerGaugeColor = new Sprite[6];
    Text[] flowerUpgradeWaterText = new Text[6];
    /// <summary>
    /// One flag per kind index. OnGuideActive shows a kind's guide bubble only while its flag is
    /// false and then sets it. OnInitGame, Tutorial and OnSetLoadFlower reset the flags.
    /// </summary>
    bool[] isGuideSeen = new bool[6];
    public Sprite[] guideImage = new Sprite[6];
    public GameObject setsObject;
    public GameObject bottomPanel;

    private float firstHowToPanel;
    /// <summary>
    /// Flower last chosen through SELECT_FLOWER. Upgrade, heal, sell and the white-flower level
    /// text all act on this flower.
    /// </summary>
    private O_Flower nowSelectFlower;

    /// <summary>
    /// Kind picked on the create bar, or CANNON_KIND.EMPTY when none. ClickPickFlower toggles it,
    /// and OnCreateFlowerSendUI and Reward clear it.
    /// </summary>
    private CANNON_KIND nowSelectCreateFlower;
    private GridEventTrigger gridEventTrigger;

    /// <summary>
    /// Grid point of each registered flower. OnCreateGauge fills it, OnChangeGauge updates it, and
    /// every path that removes or clears flower_ObjectGauge does the same here, so the two maps
    /// carry the same keys.
    /// </summary>
    private Dictionary<GameObject, GridPoint2> flower_ObjectGrid = new Dictionary<GameObject, GridPoint2>();
    /// <summary>
    /// HP gauge of each flower, parented under gaugeParentPanel. Its keys also serve as the list of
    /// live flowers for saving, full charge, all-heal pricing and game-over dimming.
    /// </summary>
    private Dictionary<GameObject, GameObject> flower_ObjectGauge = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Singleton slot. Awake fills it with the first instance, and every other class reaches this
    /// manager through Instance.
    /// </summary>
    private static M_UIManager instance = null;
    public GameObject gaugePref;
    /// <summary>
    /// World positions the pause and in-app buttons slide back to when their panels close. Only the
    /// X of the first button is used, and Start records it.
    /// </summary>
    Vector3 firstPauseButton;
    Vector3 firstInAppButton;
    GameObject guideImageTop;
    GameObject guideImageBottom;
    Image guideImageTopChild;
    Image guideImageBottomChild;

    public Sprite BGMOnSprite;
    public Sprite BGMOffSprite;
    public Sprite EffectOnSprite;
    public Sprite EffectOffSprite;

    Image effectSoundButton;
    Image musicSoundButton;

    GameObject exitPanel;
    Image exitImage;
    Text exitText;
    Text yesText;
    Text noText;

    private bool isSeenCrossMarketing;

    /// <summary>
    /// False while the Pause coroutine is animating. A new Pause run skips both branches until this
    /// is true again, so two slides never run over each other.
    /// </summary>
    private bool isPossiblePause = true;

    Text sellText;
    Image sellWaterImage;
    Text sellPriceText;
    Text sellYesText;
    Text sellNoText;
    Image sellBackImage;
    GameObject sellPanel;

    private GameObject creditPanel;
    private Image creditButton;

    public Sprite[] lvSprite = new Sprite[5];

    /// <summary>
    /// HP bar for the mother. CreateMotherGauge makes it only on the non-tutorial path of
    /// OnInitGame, so it can be null during the tutorial, and AllGauseActiveControl checks for
    /// that.
    /// </summary>
    GameObject motherGauge;
    /// <summary>
    /// Mother HP. It is loaded from dbData, lowered and raised by OnChangeMotherGauge, and saved on
    /// wave clear; reaching 0 posts GAME_OVER.
    /// </summary>
    private int motherHp;
    public Sprite motherHpSprite;

    /// <summary>
    /// Number of flowers of each kind on the board. It sets how much the next creation price rises,
    /// and selling a flower decrements it.
    /// </summary>
    private int[] flowerCreateCount = new int[6];
    /// <summary>
    /// Current water price to create each kind. OnSpendWaterCreateFlower raises it, SellGainWater
    /// lowers it, and it is compared with water to grey out create buttons.
    /// </summary>
    private int[] flowerUpgradeWater = new int[6];

    /// <summary>
    /// Water prices for healing the mother and healing every flower, worked out by
    /// RenewMotherSelectPanel and spent by ClickMotherHeal and ClickAllHeal.
    /// </summary>
    private int nowMotherHeal;
    private int nowAllHeal;
 
    /// <summary>
    /// Damaged-base sprites indexed by flower level 0 to 4. OnDamageGauge and OnDestroyFlower pick
    /// one of the two sets at random.
    /// </summary>
    public Sprite[] flowerBottomDamageSprite1 = new Sprite[5];
    public Sprite[] flowerBottomDamageSprite2 = new Sprite[5];

    public M_UIManager() { }
    #endregion 프로퍼티 변수

    #region 프로퍼티 함수

    public static M_UIManager Instance
    {
        get { return instance; }
        // The setter is empty, so assigning Instance does nothing and only Awake sets the
        // singleton.
        set { }
    }

    #endregion 프로퍼티 함수

    #region 유니티 이벤트 함수
    /// <summary>
    /// Keeps the first M_UIManager as the singleton and runs the lookups. A later copy calls
    /// DestroyImmediate on this component only, so its GameObject stays in the scene without the
    /// script.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            AfterAwake();
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// Finds every UI object by exact name. GameObject.Find returns only active objects, so all
    /// these panels must be active in the scene when Awake runs, and the ones that start hidden are
    /// switched off only after they are found. A renamed or missing object makes the GetComponent
    /// call that follows throw.
    /// </summary>
    private void AfterAwake()
    {
        creditPanel = GameObject.Find("CreditPanel");
        creditButton = GameObject.Find("CreditButton").GetComponent<Image>();

        sellText = GameObject.Find("SellText").GetComponent<Text>();
        sellWaterImage = GameObject.Find("SellWaterImage").GetComponent<Image>();
        sellPriceText = GameObject.Find("SellPriceText").GetComponent<Text>();
        sellYesText = GameObject.Find("SellYesText").GetComponent<Text>();
        sellNoText = GameObject.Find("SellNoText").GetComponent<Text>();
        sellPanel = GameObject.Find("SellPanel");
        sellBackImage = GameObject.Find("SellBackImage").GetComponent<Image>();

        // Caps rendering at 60 frames per second for the whole application.
        Application.targetFrameRate = 60;
        possiblePanel = GameObject.Find("PossiblePanel");

        uniShare = GameObject.Find("UniShare").GetComponent<UniShare>();

        crossMarketingPanel = GameObject.Find("CrossMargetingPanel");
        crossMarketingPanel.SetActive(false);

        exitPanel = GameObject.Find("ExitPanel");
        exitImage = GameObject.Find("ExitImage").GetComponent<Image>();
        exitText = GameObject.Find("ExitText").GetComponent<Text>();
        yesText = GameObject.Find("YesText").GetComponent<Text>();
        noText = GameObject.Find("NoText").GetComponent<Text>();

        effectSoundButton = GameObject.Find("EffectSoundButton").GetComponent<Image>();
        musicSoundButton = GameObject.Find("MusicSoundButton").GetComponent<Image>();

        pauseButton = GameObject.Find("Pause");
        fingurePanel = GameObject.Find("TutorialPanel");
        fingureObject = GameObject.Find("FingureObject");
        gameOverLayer = GameObject.Find("GameOverLayer").GetComponent<Image>();
        backButton = GameObject.Find("BottomBackButton");
        tutorialFastButton = GameObject.Find("TutorialFastButton");
        playButton = GameObject.Find("PlayButton");
        fastButton = GameObject.Find("FastButton");
        guidePanel = GameObject.Find("GuidePanel");
        guideImageTopChild = GameObject.Find("GuideImageTopChild").GetComponent<Image>();
        guideImageBottomChild = GameObject.Find("GuideImageBottomChild").GetComponent<Image>();
        guideImageTop = GameObject.Find("GuideImageTop");
        guideImageTop.SetActive(false);
        guideImageBottom = GameObject.Find("GuideImageBottom");
        guideImageBottom.SetActive(false);
        // The guide bubbles and the guide panel are hidden only after all three lookups, because
        // Find could not locate them once inactive.
        guidePanel.SetActive(false);

        logoPanel = GameObject.Find("LogoPanel");
        logoPanelImage = logoPanel.GetComponent<Image>();
        titlePanel = GameObject.Find("TitlePanel");
        inGamePanel = GameObject.Find("InGamePanel");
        flowerUpgradeText = GameObject.Find("FlowerUpgradeText").GetComponent<Text>();
        flowerHealText = GameObject.Find("FlowerHealText").GetComponent<Text>();

        waterText = GameObject.Find("WaterText").GetComponent<Text>();
        titleWaveText = GameObject.Find("TitleWaveText").GetComponent<Text>();
        best = GameObject.Find("Best").GetComponent<Text>();

        waveResultScore = GameObject.Find("WaveResultScore").GetComponent<Text>();
        bestResultScore = GameObject.Find("BestResultScore").GetComponent<Text>();
        homeButton = GameObject.Find("HomeButton").GetComponent<Button>();
        oneMoreButton = GameObject.Find("OneMoreButton").GetComponent<Button>();
        shareButton = GameObject.Find("ShareButton").GetComponent<Button>();
        rankingButton = GameObject.Find("RankingButton").GetComponent<Button>();
        achievementButton = GameObject.Find("AchievementButton").GetComponent<Button>();
        gaugeParentPanel = GameObject.Find("GaugeParentPanel");
        waveClearPanel = GameObject.Find("WaveClearPanel");
        waveClearImage = GameObject.Find("WaveClearImage").GetComponent<Image>();
        waveClearText = GameObject.Find("WaveClearText").GetComponent<Text>();

        bottomPanel = GameObject.Find("BottomPanel");

        inAppPanel = GameObject.Find("InAppPanel");
        inAppPanelImage = inAppPanel.GetComponent<Image>();

        // Takes the first three children of inAppPanel in sibling order. InApp animates them by
        // these indices, so reordering the children changes which button slides first.
        for (int i = 0; i < InAppPanelButton.Length; i++)
        {
            InAppPanelButton[i] = inAppPanel.transform.GetChild(i).gameObject;
        }

        firstInAppButton = InAppPanelButton[0].transform.position;

        pausePanel = GameObject.Find("PausePanel");
        pausePanelImage = pausePanel.GetComponent<Image>();

        for (int i = 0; i < pausePanelButton.Length; i++)
        {
            pausePanelButton[i] = pausePanel.transform.GetChild(i).gameObject;
        }

        gameOverPanel = GameObject.Find("GameOverPanel");

        waveText = GameObject.Find("WaveText").GetComponent<Text>();
        setsObject = GameObject.Find("O_SetGrid");
        flowerSelectPanel = GameObject.Find("FlowerSelectPanel");
        motherSelectPanel = GameObject.Find("MotherSelectPanel");
        flowerUpgradeButton = GameObject.Find("FlowerUpgradeButton").GetComponent<Button>();
        flowerHealButton = GameObject.Find("FlowerHealButton").GetComponent<Button>();
        allHealText = GameObject.Find("AllHealText").GetComponent<Text>();
        motherHealText = GameObject.Find("MotherHealText").GetComponent<Text>();

        allHealButton = GameObject.Find("AllHealButton").GetComponent<Button>();
        motherHealButton = GameObject.Find("MotherHealButton").GetComponent<Button>();

        flowerCreateButton[0] = GameObject.Find("FastFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[1] = GameObject.Find("BackFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[2] = GameObject.Find("PoisonFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[3] = GameObject.Find("SplashFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[4] = GameObject.Find("AggroFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[5] = GameObject.Find("LineFlowerCreateButton").GetComponent<Image>();

        for (int i = 0; i < flowerCreateButton.Length; i++)
        {
            // Each icon's clickable Button sits on its grandparent. The water checks set that
            // Button's interactable flag and tint the icon gray or white together.
            flowerCreateParentButton[i] = flowerCreateButton[i].gameObject.transform.parent.parent.gameObject.GetComponent<Button>();
        }

        flowerUpgradeWaterText[0] = GameObject.Find("CreateFastWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[1] = GameObject.Find("CreateBackWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[2] = GameObject.Find("CreatePoisonWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[3] = GameObject.Find("CreateSplashWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[4] = GameObject.Find("CreateAggroWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[5] = GameObject.Find("CreateLineWaterText").GetComponent<Text>();
    }
    #endregion 유니티 이벤트 함수

    #region 커스텀 이벤트 함수

    /// <summary>
    /// Subscribes OnEvent to every event this class handles. Start does not call it; it runs when
    /// INIT_EVENT_LISTENER_IN_MANAGER is posted, so events posted before then do not reach this
    /// class.
    /// </summary>
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.RENEW_WAVE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.SETS_OBJECT_CONTROL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.SELECT_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_FLOWER_SEND_UI, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.WAVE_CLEAR, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_GAUGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CHANGE_GAUGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.DAMAGE_GAUGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.DESTROY_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.ADD_WATER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.SPEND_WATER_CREATE_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_GAME_TITLE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.UPGRADE_WATER_TEXT, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.ALL_GAUSE_ACTIVE_CONTROL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.SET_LOAD_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_ACTIVE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.NEXT_TUTORIAL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.TUTORIAL_CLEAR, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.UPGRADE_WHITE_FLOWER_LV_TEXT, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.SELECT_MOTHER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CHANGE_MOTHER_GAUGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.HIT_MOTHER_ACTIVE_GAUGE, OnEvent);
    }

    // Use this for initialization

    void Start()
    {
     
        // Both panels were found active in AfterAwake and are hidden here; SellActive and
        // ExitActive reactivate them with fades.
        sellPanel.SetActive(false);
        exitPanel.SetActive(false);
        StartCoroutine(Logo());
        // This is the only subscription made at start-up, and OnEvent routes it to
        // InitEventListener, which adds the rest.
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        // Recorded again in Start after AfterAwake stored them. Pause and InApp slide the buttons
        // back to the X taken here.
        firstInAppButton = InAppPanelButton[0].transform.position;
        firstPauseButton = pausePanelButton[0].transform.position;

        for (int i = 0; i < gameOverImage.Length; i++)
        {
            // GetChild(i+1) skips child 0 of gameOverPanel, which GameOver does not move, and maps
            // children 1 to 6 into slots 0 to 5.
            gameOverImage[i] = gameOverPanel.transform.GetChild(i+1).gameObject.GetComponent<RectTransform>();
            firstGameOverImage[i] = gameOverImage[i].transform.position;
        }

        // A player still marked isFirst has not finished the tutorial. OnInitGame later posts this
        // flag back, inverted, as UPDATE_IS_FIRST.
        if (M_DataManager.Instance.dbUser.isFirst)
        {
            isCompleteTutorial = false;
        }
        else
        {
            isCompleteTutorial = true;
        }
    }

    // Update is called once per frame

    void Update()
    {
        // Escape closes the topmost overlay in this order. An open exit panel closes first; then
        // pause is toggled off outside READY, and the in-app panel closes in READY. With none of
        // those open, Escape opens the exit panel.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isExit)
            {
                ExitActive(false);
            }
            else if (isPause && M_GameManager.Instance.gameState!=GAME_STATE.READY)
            {
                ClickPause();
            }
            else if (isInApp && M_GameManager.Instance.gameState == GAME_STATE.READY)
            {
                ClickInApp(false);
            }
            else
            {
                // 나가기 패널 생성
                ExitActive(true);
            }
        }
    }

    /// <summary>
    /// Starts the panel at scale 0, then pops it to full size in 0.1 s so it appears with a quick
    /// grow.
    /// </summary>
    public void OnCrossmarketing()
    {
        crossMarketingPanel.transform.DOScale(0, 0);
        crossMarketingPanel.SetActive(true);
        crossMarketingPanel.transform.DOScale(1, 0.1f);
    }

    /// <summary>
    /// Pauses any fade still running on these elements, so an open quickly followed by a close does
    /// not leave two fades on the same alpha. SetUpdate(true) keeps the fades moving while
    /// Time.timeScale is 0 in edit mode.
    /// </summary>
    void SellActive(bool isActive)
    {
        sellText.DOPause();
        sellWaterImage.DOPause();
        sellPriceText.DOPause();
        sellYesText.DOPause();
        sellNoText.DOPause();
        sellBackImage.DOPause();

        if (isActive)
        {
            sellPanel.SetActive(true);
            sellBackImage.DOFade(1, 0.1f).SetUpdate(true);
            sellNoText.DOFade(1, 0.1f).SetUpdate(true);
            sellYesText.DOFade(1, 0.1f).SetUpdate(true);
            sellPriceText.DOFade(1, 0.1f).SetUpdate(true);
            sellWaterImage.DOFade(1, 0.1f).SetUpdate(true);
            sellText.DOFade(1, 0.1f).SetUpdate(true);
        }
        else if (!isActive)
        {
            sellBackImage.DOFade(0, 0.1f).SetUpdate(true);
            sellNoText.DOFade(0, 0.1f).SetUpdate(true);
            sellYesText.DOFade(0, 0.1f).SetUpdate(true);
            sellPriceText.DOFade(0, 0.1f).SetUpdate(true);
            sellWaterImage.DOFade(0, 0.1f).SetUpdate(true);
            // The text fade lasts 0.11 s against 0.1 s for the rest, so the panel is deactivated
            // only after every other element has reached alpha 0.
            sellText.DOFade(0, 0.11f).SetUpdate(true).OnComplete(() => { sellPanel.SetActive(false); });        
        }

    }

    /// <summary>
    /// Sets isExit first so Update routes the next Escape press to closing the panel. All fades use
    /// unscaled time, so the panel also works while the game is paused.
    /// </summary>
    void ExitActive(bool isActive)
    {
        exitImage.DOPause();
        exitText.DOPause();
        yesText.DOPause();
        noText.DOPause();

        if (isActive)
        {
            isExit = true;
            exitPanel.SetActive(true);
            exitPanel.GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
            exitImage.DOFade(1, 0.2f).SetUpdate(true);
            exitText.DOFade(1, 0.2f).SetUpdate(true);
            yesText.DOFade(1, 0.2f).SetUpdate(true);
            noText.DOFade(1, 0.2f).SetUpdate(true);
        }
        else if (!isActive)
        {
            isExit = false;
            exitPanel.GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
            exitText.DOFade(0, 0.2f).SetUpdate(true);
            yesText.DOFade(0, 0.2f).SetUpdate(true);
            noText.DOFade(0, 0.2f).SetUpdate(true);
            // The image fade is the longest at 0.21 s, and its OnComplete deactivates the panel
            // after every other fade has finished.
            exitImage.DOFade(0, 0.21f).SetUpdate(true).OnComplete(() => { exitPanel.SetActive(false); });
        }
    }

    /// <summary>
    /// Hides the exit panel with its fade and leaves the application running.
    /// </summary>
    public void ClickExitYes()
    {
        ExitActive(false);
    }

    /// <summary>
    /// Calls Application.Quit.
    /// </summary>
    public void ClickExitNo()
    {
        Application.Quit();
    }

    /// <summary>
    /// Waits one scaled second, then fades the logo out over 0.5 s and starts the music. The sound
    /// buttons are synced to the saved mute flags at the same moment.
    /// </summary>
    public IEnumerator Logo()
    {
        yield return new WaitForSeconds(1);
        logoPanelImage.DOFade(0, 0.5f).OnComplete(() => { logoPanel.SetActive(false); });
        isLogoSeen = true;
        M_SoundManager.Instance.BGMPlayControl(true);
        OnSoundControlUi();
    }

    /// <summary>
    /// <para>
    /// 해당 파라메타가 들어왔을 시 옵저브에서 이벤트타입과 매칭되는 함수를 실행시킨다
    /// </para>
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="sender">보낸사람 게임오브젝트</param>
    /// <param name="param">이벤트가 보낸 파라미터</param>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        // Each case casts param to the type its handler expects. A boxed value of another type,
        // for example a long sent for RENEW_WAVE, throws InvalidCastException.
        switch (eventType)
        {
            case EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            case EVENT_TYPE.INIT_GAME:
                OnInitGame();
                break;
            case EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EVENT_TYPE.RENEW_WAVE:
                OnRenewWave((int)param);
                break;
            case EVENT_TYPE.SETS_OBJECT_CONTROL:
                OnSetsObjectControl((bool)param);
                break;
            case EVENT_TYPE.SELECT_FLOWER:
                OnSelectFlower((GameObject)param);
                break;
            case EVENT_TYPE.CREATE_FLOWER_SEND_UI:
                OnCreateFlowerSendUI();
                break;
            case EVENT_TYPE.WAVE_CLEAR:
                OnWaveClear();
                break;
            case EVENT_TYPE.CREATE_GAUGE:
                OnCreateGauge((FlowerObjectAndGrid)param);
                break;
            case EVENT_TYPE.CHANGE_GAUGE:
                OnChangeGauge((FlowerObjectAndGrid)param);
                break;
            case EVENT_TYPE.DAMAGE_GAUGE:
                OnDamageGauge((GameObject)param);
                break;
            case EVENT_TYPE.DESTROY_FLOWER:
                OnDestroyFlower((GameObject)param);
                break;
            case EVENT_TYPE.ADD_WATER:
                OnAddWater((int)param);
                break;
            case EVENT_TYPE.SPEND_WATER_CREATE_FLOWER:
                OnSpendWaterCreateFlower((int)param);
                break;
            case EVENT_TYPE.INIT_GAME_TITLE:
                OnInitGameTitle();
                break;
            case EVENT_TYPE.UPGRADE_WATER_TEXT:
                OnUpgradeWaterText();
                break;
            case EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION:
                OnRenewWhiteGaugePosition((GameObject)param);
                break;
            case EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE:
                OnHitFlowerActiveGause((GameObject)param);
                break;
            case EVENT_TYPE.ALL_GAUSE_ACTIVE_CONTROL:
                AllGauseActiveControl((bool)param);
                break;
            case EVENT_TYPE.SET_LOAD_FLOWER:
                OnSetLoadFlower();
                break;
            case EVENT_TYPE.GUIDE_ACTIVE:
                OnGuideActive((FlowerObjectAndGrid)param);
                break;
            case EVENT_TYPE.NEXT_TUTORIAL:
                OnNextTutorial();
                break;
            case EVENT_TYPE.TUTORIAL_CLEAR:
                OnTutorialClear();
                break;
            case EVENT_TYPE.UPGRADE_WHITE_FLOWER_LV_TEXT:
                OnUpgradeWhiteFlowerLvText();
                break;
            case EVENT_TYPE.SELECT_MOTHER:
                OnSelectMother();
                break;
            case EVENT_TYPE.CHANGE_MOTHER_GAUGE:
                OnChangeMotherGauge((bool)param);
                break;
            case EVENT_TYPE.HIT_MOTHER_ACTIVE_GAUGE:
                OnHitMotherActiveGauge();
                break;
        }
    }

    /// <summary>
    /// Shows on or off sprites that match the saved mute flags. Logo calls it once after the music
    /// starts, and the Click controls then keep the sprites in step.
    /// </summary>
    private void OnSoundControlUi()
    {
        if(M_DataManager.Instance.dbUser.isBGMMute)
        {
            musicSoundButton.sprite = BGMOffSprite;
        }
        else
        {
            musicSoundButton.sprite = BGMOnSprite;
        }

        if (M_DataManager.Instance.dbUser.isEffectMute)
        {
            effectSoundButton.sprite = EffectOffSprite;
        }
        else
        {
            effectSoundButton.sprite = EffectOnSprite;
        }
    }

    /// <summary>
    /// Adds 100 water straight to the balance and refreshes the water text.
    /// </summary>
    public void TmpCliackBug()
    {
        water += 100;
        waterText.text = water.ToString();
    }

    private void OnRenewWave(int param)
    {
        // Only the label and the field change here; the wave's effects on water bonus, ads and
        // saving are read later from wave.
        waveText.text = "Wave " + param;
        wave = param;
    }

    /// <summary>
    /// Builds a save snapshot of water, wave, creation counts, creation prices, every gauged
    /// flower's grid, HP, kind, level and white-flower end cells, and mother HP. It posts the
    /// snapshot as DATA_SAVE and marks saved data present, then checks the best score and shows the
    /// clear banner.
    /// </summary>
    private void OnWaveClear()
    {
        waveClearText.text = "Wave Clear";

        DBData tmp = new DBData();
        tmp.water = water;
        tmp.wave = wave;
        for (int i = 0; i < flowerCreateCount.Length; i++)
        {
            tmp.flowerCreateCount[i] = flowerCreateCount[i];
        }
        for (int i = 0; i < flowerUpgradeWater.Length; i++)
        {
            tmp.flowerUpgradeWater[i] = flowerUpgradeWater[i];
        }
        // Only flowers in flower_ObjectGauge are saved. A flower destroyed or sold earlier has
        // already been removed from the map and is left out.
        foreach (var tmpPair in flower_ObjectGauge)
        {
            O_Flower tmpO_Flower = tmpPair.Key.GetComponent<O_Flower>();
            flowerInfo tmpFlowerInfo = new flowerInfo();
            tmpFlowerInfo.grid = tmpO_Flower.grid;
            tmpFlowerInfo.hp = tmpO_Flower.hp;
            tmpFlowerInfo.kind = tmpO_Flower.kind;
            tmpFlowerInfo.lv = tmpO_Flower.lv;
            tmpFlowerInfo.whiteFlowerEndGrid = tmpO_Flower.whiteFlowerEndGrid;
            tmp.flowerList.Add(tmpFlowerInfo);
        }
        tmp.motherHp = motherHp;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE, this, tmp);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_HAVE_DATA, this, true);

        //점수 갱신
        if (wave > M_DataManager.Instance.dbUser.bestScore)
        {
            // The leaderboard report and achievement check run only when this wave beats the
            // stored best score.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BEST_SCORE, this, wave);
            SocialPlatformManager.Instance.ReportLeaderBoard();
            SocialPlatformManager.Instance.CheckWaveAchivement();
        }

        // Fast mode is ended (time, tween speed and every listener) so it does not carry into the next wave.
        ClickFastCancel();
        // The possible panel is hidden here, before the banner, and WavePanelActive shows it again
        // after the banner fades.
        possiblePanel.SetActive(false);
        StartCoroutine(WavePanelActive());
    }

    /// <summary>
    /// Shows the clear banner, swaps the bottom controls back to the play button, waits one real
    /// second and fades the banner out. Every tenth wave it then requests an interstitial unless
    /// no-ads was bought; for example waves 10 and 20 show one, and wave 11 does not.
    /// </summary>
    public IEnumerator WavePanelActive()
    {
        WaveClearActiveControl(true, 0.3f);
        fastButton.SetActive(false);
        backButton.SetActive(false);
        playButton.SetActive(true);
        yield return new WaitForSecondsRealtime(1);
        // Collects garbage between waves while the banner is on screen.
        System.GC.Collect();
        WaveClearActiveControl(false, 0.3f);
        possiblePanel.SetActive(true);

        if (wave % 10 == 0)
        {
            if (!M_DataManager.Instance.dbUser.isBuyNoAds)
            {
                ADSManager.Instance.ShowInterstitial();
            }
        }
    }

    /// <summary>
    /// 웨이브 클리어 패널 OnOff
    /// </summary>
    /// <param name="isActive"></param>
    void WaveClearActiveControl(bool isActive, float time)
    {
        // Fading out deactivates the panel from the image fade's OnComplete, and the text fades
        // over the same time. Both fades are on unscaled time, so they finish even at time scale
        // 0.
        if (isActive)
        {
            waveClearPanel.SetActive(true);
            waveClearImage.DOFade(1, time).SetUpdate(true);
            waveClearText.DOFade(1, time).SetUpdate(true);
        }
        else
        {
            waveClearImage.DOFade(0, time).SetUpdate(true).OnComplete(() => { waveClearPanel.SetActive(false); });
            waveClearText.DOFade(0, time).SetUpdate(true);
        }
    }

    /// <summary>
    /// Hides the banner at once. The zero-length fades set both alphas to 0, so the next
    /// WaveClearActiveControl(true) fades up from transparent.
    /// </summary>
    void WaveClearInactive()
    {
        waveClearPanel.SetActive(false);
        waveClearImage.DOFade(0, 0).SetUpdate(true);
        waveClearText.DOFade(0, 0).SetUpdate(true);
    }

    /// <summary>
    /// 물을 더하고 UI에 표시해주는 함수
    /// </summary>
    public void OnAddWater(int tmpWater)
    {

        // On every tenth wave the income is a flat 200 and the passed amount is ignored: at wave
        // 10, ADD_WATER with 30 adds 200, while at wave 11 it adds 30. SpendWaterSendCreate(0)
        // then only re-checks the create buttons.
        if(wave % 10 == 0)
        {
            water += 200;
        }
        else
        {
            water += tmpWater;
        }
        waterText.text = water.ToString();
        SpendWaterSendCreate(0);
    }

    /// <summary>
    /// Prepares the title screen: hides the logo if the intro already ran, shows the
    /// cross-marketing panel the first time, shows the best wave, and clears the overlay flags so
    /// Escape starts from a clean state.
    /// </summary>
    public void OnInitGameTitle()
    {
        if(isLogoSeen)
        {
            logoPanelImage.DOFade(0, 0.5f).OnComplete(() => { logoPanel.SetActive(false); });
        }

        // isSeenCrossMarketing is an instance field, so the panel appears once for each lifetime
        // of this manager.
        if(!isSeenCrossMarketing)
        {
            OnCrossmarketing();
            isSeenCrossMarketing = true;
        }

        inAppPanel.SetActive(false);

        titleWaveText.text = "Wave " + M_DataManager.Instance.dbUser.bestScore;
        inGamePanel.SetActive(false);
        titlePanel.SetActive(true);
        // Hides the wave clear banner at once with zero alpha, so a banner still fading from an
        // earlier run cannot linger over the title.
        WaveClearInactive();


        isInApp = false;
        isExit = false;
        isPause = false;
    }

    /// <summary>
    /// Updates the best score and its texts when the reached wave beats the saved best. It then
    /// moves the game state to OVER, saves an empty new DBData and marks saved data absent, so no
    /// run is left to continue. The game-over animation starts last.
    /// </summary>
    private void OnGameOver()
    {
        if (wave > M_DataManager.Instance.dbUser.bestScore)
        {
            bestResultScore.text = "Best " + wave;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BEST_SCORE, this, wave);
            best.text = "Best\n" + wave;
            SocialPlatformManager.Instance.ReportLeaderBoard();
            SocialPlatformManager.Instance.CheckWaveAchivement();
        }
        
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.OVER);
        DBData tmp = new DBData();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE, this, tmp);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_HAVE_DATA, this, false);
        // The coroutine carries the timed part of the game-over sequence.
        StartCoroutine(GameOver());
    }

    /// <summary>
    /// Runs the game-over sequence on unscaled time. It ends fast mode, darkens every flower and
    /// hides the gauges, pauses play and fades the dark layer in over twice GAME_OVER_STOP_DELAY.
    /// After one delay it plays the sounds, fills in the scores and slides the pieces to their
    /// local origin; 0.25 s later it fades in the result buttons.
    /// </summary>
    public IEnumerator GameOver()
    {
        gameOverPanel.SetActive(true);
        ClickFastCancel();

        // A LINE flower draws with a LineRenderer and two child sprites; other kinds have a
        // SpriteRenderer plus one child sprite, so each branch darkens the parts that exist.
        foreach (GameObject flowerObject in flower_ObjectGauge.Keys)
        {
            if (flowerObject.GetComponent<O_Flower>().kind != CANNON_KIND.LINE)
            {
                flowerObject.GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flowerObject.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
            else if (flowerObject.GetComponent<O_Flower>().kind == CANNON_KIND.LINE)
            {
                flowerObject.GetComponent<LineRenderer>().DOColor(new Color2(Color.white, Color.white), new Color2(Color.black, Color.black), SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flowerObject.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flowerObject.transform.GetChild(1).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
        }
            AllGauseActiveControl(false);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
            gameOverLayer.DOFade(1, SettingVar.GAME_OVER_STOP_DELAY * 2).SetUpdate(true);
            yield return new WaitForSecondsRealtime(SettingVar.GAME_OVER_STOP_DELAY);
            M_SoundManager.Instance.gameOver.Play();
            M_SoundManager.Instance.breakSound.Play();
            waveResultScore.text = wave.ToString();
            bestResultScore.text = "Best " + M_DataManager.Instance.dbUser.bestScore;
            // Every piece moves to local (0,0,0) inside its parent. OnInitGame and Reward restore
            // the positions from firstGameOverImage.
            for (int i = 0; i < gameOverImage.Length; i++)
            {
                gameOverImage[i].transform.DOLocalMove(new Vector3(0, 0, 0), 0.25f).SetUpdate(true);
            }
            // Closing the grid here, both on O_Sets and by the ACTIVE_GRID event, keeps placement
            // clicks from reaching the board behind the result screen.
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
            yield return new WaitForSecondsRealtime(0.25f);
            GameOverFadeControl(true);
    }

    /// <summary>
    /// 초기 게임 세팅
    /// 게임 초기 세팅시 게임상태변경과 DB에서 저장된 point와 웨이브 값을 불러옴
    /// </summary>
    private void OnInitGame()
    {
        // Sets up a new run in one of two ways. A returning player gets wave, water, mother HP,
        // counts and prices from dbData and gets a mother gauge. A first-time player gets the
        // tutorial values and the Tutorial coroutine. Both paths then hide the grid, re-check the
        // create buttons and post INIT_WAVE.
        System.GC.Collect();
        if (!M_DataManager.Instance.dbUser.isFirst)
        {
            tutorialFastButton.SetActive(false);
            guidePanel.SetActive(false);
            pauseButton.SetActive(true);
            if(isLogoSeen)
            {
                logoPanelImage.DOFade(0, 0);
                logoPanel.SetActive(false);
            }
           
            fastButton.SetActive(false);
            playButton.SetActive(true);
            backButton.SetActive(false);
            fingurePanel.SetActive(false);

            // Marks every guide as seen on a normal start, so no guide bubble pops up.
            // OnSetLoadFlower may later reset the flags from the best score.
            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = true;
            }

            bestResultScore.text = "Best " + M_DataManager.Instance.dbUser.bestScore;
            best.text = "Best\n" + M_DataManager.Instance.dbUser.bestScore;
            // setsObject is found again for each new run. A new scene brings a new O_SetGrid
            // object, and the old reference would then point at a destroyed object.
            setsObject = GameObject.Find("O_SetGrid");
            setsObject.GetComponent<O_Sets>().InitEventListener();
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
            // Makes the result buttons transparent and disables them, so the next GameOver can
            // fade them in from zero.
            GameOverFadeControl(false);

            ClickCreditActive(false);

            isPause = false;
            isEdit = false;
            inGamePanel.SetActive(true);
            titlePanel.SetActive(false);
            for (int i = 0; i < gameOverImage.Length; i++)
            {
                gameOverImage[i].transform.position = firstGameOverImage[i];
            }

            flowerHealText.text = "0";
            waveClearPanel.SetActive(false);
            gameOverPanel.SetActive(false);
            pausePanel.SetActive(false);
            inAppPanel.SetActive(false);

            //물 등등 값 설정
            wave = M_DataManager.Instance.dbData.wave;
            // Values come from the saved run data. After OnGameOver saved an empty DBData, they
            // are whatever that object holds by default.
            water = M_DataManager.Instance.dbData.water;
            
            motherHp = M_DataManager.Instance.dbData.motherHp;
            // The mother gauge is created only on this path, so during the tutorial motherGauge
            // stays null unless it was made earlier.
            CreateMotherGauge();

            waterText.text = water.ToString();
            waveText.text = "Wave " + wave;
            gridEventTrigger = setsObject.GetComponent<GridEventTrigger>();
            nowSelectCreateFlower = CANNON_KIND.EMPTY;
         
            // The saved counts and prices are copied into this object's arrays, so later sales and
            // purchases change these copies rather than the dbData arrays.
            for (int i = 0; i < flowerCreateCount.Length; i++)
            {
                flowerCreateCount[i] = M_DataManager.Instance.dbData.flowerCreateCount[i];
            }
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                flowerUpgradeWater[i] = M_DataManager.Instance.dbData.flowerUpgradeWater[i];
            }

            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                flowerUpgradeWaterText[i].text = flowerUpgradeWater[i].ToString();
            }
        
            flowerSelectPanel.SetActive(false);
            motherSelectPanel.SetActive(false);

            M_GameManager.Instance.isPause = false;
        }
        else if (M_DataManager.Instance.dbUser.isFirst)
        {
           // Tutorial path: the run starts at wave 1 with 400 water and first-creation prices. The
           // finger hint pulses, and the Tutorial coroutine drives every step.
           isAllTutorialComplete = false;
            pauseButton.SetActive(false);
            tmpTutorialIndex = 1;
            // Pauses any earlier pulse and resets the scale before starting a new loop, so
            // repeated tutorial starts do not stack pulse tweens.
            fingureObject.transform.GetChild(0).transform.DOPause();
            fingureObject.transform.GetChild(0).transform.localScale = Vector3.one;
            // The finger pulses with an endless yoyo scale on unscaled time. Tutorial pauses it
            // again when it finishes.
            fingureObject.transform.GetChild(0).transform.DOScale(1.5f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);

            M_GameManager.Instance.isTutorial = true;

            if(isLogoSeen)
            {
                logoPanelImage.DOFade(0, 0);
                logoPanel.SetActive(false);
            }
            tutorialFastButton.SetActive(false);
            fastButton.SetActive(false);
            playButton.SetActive(true);
            backButton.SetActive(false);
            fingurePanel.SetActive(false);

            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = true;
            }

            bestResultScore.text = "Best " + M_DataManager.Instance.dbUser.bestScore;
            best.text = "Best\n" + M_DataManager.Instance.dbUser.bestScore;
            setsObject = GameObject.Find("O_SetGrid");
            setsObject.GetComponent<O_Sets>().InitEventListener();
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
            GameOverFadeControl(false);

            ClickCreditActive(false);

            isPause = false;
            isEdit = false;
            inGamePanel.SetActive(true);
            titlePanel.SetActive(false);
            for (int i = 0; i < gameOverImage.Length; i++)
            {
                gameOverImage[i].transform.position = firstGameOverImage[i];
            }

            flowerHealText.text = "0";
            waveClearPanel.SetActive(false);
            gameOverPanel.SetActive(false);
            pausePanel.SetActive(false);
            inAppPanel.SetActive(false);

            //물 등등 값 설정
            wave = 1;
            // Fixed starting water for the tutorial run.
            water = 400;

            waterText.text = water.ToString();
            waveText.text = "Tutorial";
            gridEventTrigger = setsObject.GetComponent<GridEventTrigger>();
            nowSelectCreateFlower = CANNON_KIND.EMPTY;
         
            for (int i = 0; i < flowerCreateCount.Length; i++)
            {
                flowerCreateCount[i] = 0;
            }
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                // Prices restart from FIRST_CREATE_FLOWER_WATER per kind with zero counts, so the
                // first creation of each kind costs its listed first price.
                flowerUpgradeWater[i] = SettingVar.FIRST_CREATE_FLOWER_WATER[i];
            }
        
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                flowerUpgradeWaterText[i].text = flowerUpgradeWater[i].ToString();
            }
            flowerSelectPanel.SetActive(false);
            motherSelectPanel.SetActive(false);

            M_GameManager.Instance.isPause = false;

            StartCoroutine(Tutorial());

            // Stores the inverted flag: a player who had already finished the tutorial keeps
            // isFirst false even while replaying it.
            if (isCompleteTutorial)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_FIRST, this, false);
            }
            else
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_FIRST, this, true);
            }

            setsObject.GetComponent<O_Sets>().isTutorial = true;
        }

        isExit = false;
        setsObject.GetComponent<O_Sets>().GridAlphaControl(false);
        SpendWaterSendCreate(0);
        // Runs on both paths. GridAlphaControl(false) hides the grid tint, SpendWaterSendCreate(0)
        // greys the create buttons for the starting water, and INIT_WAVE is posted last so the
        // water and prices are already set when other listeners react.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_WAVE, this, null);
    }

    /// <summary>
    /// Steps through the tutorial as a per-frame state machine. Each step moves the finger hint,
    /// calls the click it demonstrates, sets tutorialIndex to 0 and waits; some other sender posts
    /// NEXT_TUTORIAL to release the next step. Waits use real time because edit mode sets
    /// Time.timeScale to 0.
    /// </summary>
    public IEnumerator Tutorial()
    {
        tutorialIndex = 1;
        tmpTutorialIndex = 1;
        // All guides were marked seen in OnInitGame. Clearing kinds 0, 3 and 5 lets the tutorial
        // show the guide bubbles for exactly the flowers it places.
        isGuideSeen[0] = false;
        isGuideSeen[3] = false;
        isGuideSeen[5] = false;
        fingurePanel.SetActive(true);

        // Resets both time scales so a tutorial started after fast mode or a paused edit runs at
        // normal speed.
        Time.timeScale = 1;
        DOTween.timeScale = 1;
        // The loop ends once tutorialIndex reaches 26. Step 25, ClickTutorialSkip and the second
        // tutorial clear are the places that set that value.
        while (tutorialIndex < 26)
        {
            if (tutorialIndex == 0)
            {
                // Idle state: yields one frame and checks again until OnNextTutorial writes the
                // next step number.
                yield return null;
            }
            else if (tutorialIndex == 1)//play 누르기
            {
                // First step: the finger points at the play button and waits for the player's
                // first NEXT_TUTORIAL.
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 2)
            {
                fingureObject.SetActive(false);
                // Starts play the same way the play button does, then replaces the normal fast
                // button with the tutorial one.
                ClickStartGame();
                tutorialIndex = 0;
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 3)
            {
                // Pauses play and points the finger at a fixed screen spot, 60% across and 40% up.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
                fingureObject.transform.position = new Vector2(Screen.width * 0.6f, Screen.height * 0.4f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 4)
            {
                fingureObject.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(false);
                // Edit mode has just set Time.timeScale to 0, so only a real-time wait lets the
                // create bar appear before the finger moves to the first create button.
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = flowerCreateButton[0].transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 5)
            {
                // WorldToScreenPoint turns the world position of grid cell (3,3) into screen
                // pixels, which is where the UI finger is placed.
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(3,3)].transform.position);
                fingureObject.SetActive(true);
                // Picks the kind-0 flower as if its create button had been tapped; this also runs
                // PossibleClick and highlights that button.
                ClickPickFlower(0);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 6)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreate(new GridPoint2(3, 3));
                // Places the finger 30% of the bottom bubble's width to the right of the top
                // bubble's centre and 30% of its height below, close to where the guide bubble is
                // dismissed.
                fingureObject.transform.position = new Vector2(guideImageTopChild.rectTransform.position.x+ guideImageBottomChild.rectTransform.sizeDelta.x*0.3f, guideImageTopChild.rectTransform.position.y - guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 7)
            {
                // Dismisses the guide bubble as a tap would, then points at the kind-5 create
                // button.
                ClickGuide();
                fingureObject.transform.position = flowerCreateButton[5].transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 8)
            {
                ClickPickFlower(5);
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(3, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 9)
            {
                // The white flower is placed in two taps, first the start cell (3,1) and then the
                // end cell (5,1), each handled by its own O_Sets tutorial call.
                setsObject.GetComponent<O_Sets>().TutorialCreateFirstWhite(new GridPoint2(3, 1));
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(5, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 10)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreateSecondWhite(new GridPoint2(5, 1));
                fingureObject.transform.position = new Vector2(guideImageTopChild.rectTransform.position.x + guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f, guideImageTopChild.rectTransform.position.y - guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 11)
            {
                ClickGuide();
                fingureObject.transform.position = flowerUpgradeButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 12)
            {
                // Runs the same upgrade as the upgrade button on nowSelectFlower and pays its
                // cost, then points at cell (2,1) for the white-flower upgrade.
                ClickFlowerUpgrade();
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(2, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 13)
            {
                setsObject.GetComponent<O_Sets>().TutorialUpgradeWhite(new GridPoint2(2, 1));
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 14)
            {
                // Leaves edit mode through ClickEdit, which restores time scale 1, and hides the
                // bottom buttons. After a real-time 0.2 s the tutorial fast button appears.
                playButton.SetActive(false);
                backButton.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                fingureObject.SetActive(false);
                tutorialIndex = 0;
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 15)
            {
                tutorialFastButton.SetActive(false);
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(4, 1)].transform.position);
                // Waits one real second during play before showing the finger on cell (4,1).
                yield return new WaitForSecondsRealtime(1);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 16)
            {
                ClickEdit();
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(false);
                // Opens edit mode and selects the flower at (4,1) for the player, so the heal
                // button shows that flower's heal cost.
                setsObject.GetComponent<O_Sets>().TutorialSelect(new GridPoint2(4, 1));
                fingureObject.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = flowerHealButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 17)
            {
                // Heals the selected flower and pays nowHealWater, then points at the back button.
                ClickFlowerHeal();
                fingureObject.transform.position = backButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 18)
            {
                // ClickBack leaves edit mode, discards any pending white placement and resets time
                // scales; the finger moves to play after the panels settle.
                ClickBack();
                fingureObject.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 19)
            {
                // Second wave of the tutorial, started the same way as in step 2.
                ClickStartGame();
                fingureObject.SetActive(false);
                tutorialIndex = 0;
                fastButton.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 20)
            {
                // Pauses play again, this time pointing at 70% across and 60% up the screen.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
                fingureObject.transform.position = new Vector2(Screen.width * 0.7f, Screen.height * 0.6f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 21)
            {
                fingureObject.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = flowerCreateButton[3].transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 22)
            {
                // Points at cell (4,6) and picks the kind-3 flower for it.
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(4, 6)].transform.position);
                fingureObject.SetActive(true);
                ClickPickFlower(3);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 23)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreate(new GridPoint2(4, 6));
                // Both offsets here use the bottom bubble's own position, because this flower's
                // guide opens in the bottom bubble.
                fingureObject.transform.position = new Vector2(guideImageBottomChild.rectTransform.position.x+ guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f, guideImageBottomChild.rectTransform.position.y - guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 24)
            {
                ClickGuide();
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 25)
            {
                // Last step: leaves edit mode, shows the tutorial fast button after 0.2 real
                // seconds, and sets 26 so the loop ends.
                fastButton.SetActive(false);
                playButton.SetActive(false);
                backButton.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                fingureObject.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                tutorialIndex = 26;
                yield return null;
            }
        }

        // Stops the finger's endless pulse and resets both step counters, ready for a later
        // tutorial run.
        fingureObject.transform.GetChild(0).transform.DOPause();
        tutorialIndex = 1;
        tmpTutorialIndex = 1;
        yield return null;
    }

    private void OnTutorialClear()
    {
        // Returns to normal speed before the clear banner, so the scaled waits in
        // TutorialPanelActive last their nominal time.
        Time.timeScale = 1;
        DOTween.timeScale = 1;
        waveText.text = "Tutorial";

        // Posting NEXT_TUTORIAL here also advances the Tutorial coroutine, since this object's own
        // OnNextTutorial handles that event.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.NEXT_TUTORIAL, this, null);
        StartCoroutine(TutorialPanelActive());
    }

    public IEnumerator TutorialPanelActive()
    {
        // The first clear only shows "1/2" and marks the flag. The second clear ends the tutorial,
        // removes every gauge, clears the saved first-time flag and reloads scene 1.
        if (!isAllTutorialComplete)
        {
            waveClearText.text = "Tutorial Clear 1/2";

            WaveClearActiveControl(true, 0.3f);
            fastButton.SetActive(false);
            backButton.SetActive(false);
            playButton.SetActive(true);
            // Scaled wait, which works because OnTutorialClear has just set Time.timeScale to 1.
            yield return new WaitForSeconds(1);
            WaveClearActiveControl(false, 0.3f);
            isAllTutorialComplete = true;
        }
        else
        {
            tutorialIndex = 26;
            // Destroy only takes effect at the end of the frame, so childCount stays fixed during
            // this loop and every gauge child is reached.
            for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
            {
                Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
            }

            flower_ObjectGrid.Clear();
            flower_ObjectGauge.Clear();

            // Clears isFirst before reloading, so the next OnInitGame takes the normal path.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_FIRST, this, false);
            M_GameManager.Instance.isTutorial = false;
            setsObject.GetComponent<O_Sets>().isTutorial = false;
            waveClearText.text = "Tutorial Clear";

            WaveClearActiveControl(true, 0.3f);
            yield return new WaitForSeconds(2);
            WaveClearActiveControl(false, 0.3f);
            yield return new WaitForSeconds(0.3f);
            logoPanel.SetActive(true);
            // CHANGE_SCENE with 1 is posted only after the logo has fully covered the screen.
            logoPanelImage.DOFade(1, 0.5f).OnComplete(() => { M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1); });
        }
    }

    public void OnNextTutorial()
    {
        // tmpTutorialIndex counts steps even while tutorialIndex sits at 0. For example, after
        // step 3 tutorialIndex is 0 and tmpTutorialIndex is 3, and this call releases step 4.
        tmpTutorialIndex++;
        tutorialIndex = tmpTutorialIndex;
    }

    private void OnCreateGauge(FlowerObjectAndGrid param)
    {
        // Dictionary.Add throws ArgumentException if the flower already has an entry, so
        // CREATE_GAUGE must be posted once per flower.
        flower_ObjectGrid.Add(param.flowerObject, param.grid);
        // The gauge is placed at the screen position of the flower's grid cell and parented to
        // gaugeParentPanel, so the mass clears that destroy that panel's children remove it.
        GameObject tmpGauge = Instantiate(gaugePref, Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[param.grid].gameObject.transform.position), Quaternion.identity, gaugeParentPanel.transform);

        flower_ObjectGauge.Add(param.flowerObject, tmpGauge);
        // Child 1 is the fill bar; it gets the kind's colour and is scaled in X by HP. Children 0
        // and 1 stop catching raycasts so the gauge never blocks taps on the board.
        tmpGauge.transform.GetChild(1).GetComponent<Image>().sprite = flowerGaugeColor[(int)param.flowerObject.GetComponent<O_Flower>().kind];
        tmpGauge.transform.GetChild(0).GetComponent<Image>().raycastTarget = false;
        tmpGauge.transform.GetChild(1).GetComponent<Image>().raycastTarget = false;

        // Fill width is hp divided by FIRST_FLOWER_HP; with a maximum of 4, hp 3 gives 0.75. The
        // zero-length tween applies the width at once.
        tmpGauge.transform.GetChild(1).DOScaleX(1f / SettingVar.FIRST_FLOWER_HP * param.hp, 0);
        // Only non-LINE flowers ask for a guide bubble.
        if (param.flowerObject.GetComponent<O_Flower>().kind!=CANNON_KIND.LINE)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_ACTIVE,this,param);
        }
    }

    private void OnGuideActive(FlowerObjectAndGrid param)
    {
        // Flowers in the upper half of the grid (Y above GRID_HEIGHT/2) use the bottom guide
        // bubble, and the rest use the top one, so the bubble stays on screen. Each
        // kind's guide shows only once until isGuideSeen is reset.
        if (param.grid.Y > SettingVar.GRID_HEIGHT / 2 &&!isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind])
        {
            guidePanel.SetActive(true);
            guidePanel.GetComponent<Image>().DOFade(0.4f, 0.02f).SetUpdate(true);
            guideImageBottomChild.transform.DOScale(0, 0).SetUpdate(true);
            guideImageBottom.transform.position = Camera.main.WorldToScreenPoint(param.flowerObject.transform.position);
            guideImageBottom.SetActive(true);
            guideImageBottomChild.sprite = guideImage[(int)param.flowerObject.GetComponent<O_Flower>().kind];
            guideImageBottomChild.transform.DOScale(1, 0.08f).SetUpdate(true);
            isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind] = true;
        }
        else if (param.grid.Y <= SettingVar.GRID_HEIGHT / 2 && !isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind])
        {
            guidePanel.SetActive(true);
            guidePanel.GetComponent<Image>().DOFade(0.4f, 0.02f).SetUpdate(true);
            guideImageTopChild.transform.DOScale(0, 0).SetUpdate(true);
            guideImageTop.transform.position = Camera.main.WorldToScreenPoint(param.flowerObject.transform.position);
            guideImageTop.SetActive(true);
            guideImageTopChild.sprite = guideImage[(int)param.flowerObject.GetComponent<O_Flower>().kind];
            guideImageTopChild.transform.DOScale(1, 0.08f).SetUpdate(true);
            isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind] = true;
        }
    }

    public void ClickGuide()
    {
        // Clears the dark backdrop at once, then shrinks whichever bubble is open over 0.08 s. The
        // top bubble is checked first, and the backdrop is deactivated when the shrink completes.
        guidePanel.GetComponent<Image>().DOFade(0, 0).SetUpdate(true);
        if (guideImageTop.activeSelf)
        {
            guideImageTopChild.transform.DOScale(0, 0.08f).SetUpdate(true).OnStepComplete(() => { guideImageTop.SetActive(false); }).OnComplete(() => { guidePanel.SetActive(false); });
        }
        else
        {
            guideImageBottomChild.transform.DOScale(0, 0.08f).SetUpdate(true).OnStepComplete(() => { guideImageBottom.SetActive(false); }).OnComplete(() => { guidePanel.SetActive(false); });
        }
    }

    private void OnChangeGauge(FlowerObjectAndGrid param)
    {
        // The grid indexer adds an entry if none exists, but the gauge lookup throws
        // KeyNotFoundException for a flower without a gauge.
        flower_ObjectGrid[param.flowerObject] = param.grid;
        flower_ObjectGauge[param.flowerObject].transform.position = Camera.main.WorldToScreenPoint(param.flowerObject.transform.position);
    }

    private void OnDamageGauge(GameObject param)
    {
        // Takes the gauge's fill bar, child 1, and resizes it to the new HP with the same hp over
        // FIRST_FLOWER_HP ratio as OnCreateGauge.
        GameObject tmpGauge = flower_ObjectGauge[param].transform.GetChild(1).gameObject;
        tmpGauge.transform.DOScaleX(1f / SettingVar.FIRST_FLOWER_HP * param.GetComponent<O_Flower>().hp, 0);

        // A flower below full HP shows damage. Non-LINE kinds get a damaged-base sprite for their
        // level, and LINE flowers use their own damage call.
        if(param.GetComponent < O_Flower>().kind != CANNON_KIND.LINE && param.GetComponent<O_Flower>().hp < SettingVar.FIRST_FLOWER_HP)
        {
            Sprite tmpSprite;
            // Random.Range with int bounds excludes the upper bound, so this is 0 or 1 with even
            // odds between the two sprite sets.
            if (Random.Range(0, 2) == 0)
            {
                tmpSprite = flowerBottomDamageSprite1[param.GetComponent<O_Flower>().lv];
            }
            else
            {
                tmpSprite = flowerBottomDamageSprite2[param.GetComponent<O_Flower>().lv];
            }
            param.GetComponent<O_Flower>().DamageFlower(tmpSprite);
        }
        else if(param.GetComponent<O_Flower>().kind == CANNON_KIND.LINE && param.GetComponent<O_Flower>().hp < SettingVar.FIRST_FLOWER_HP)
        {
            param.GetComponent<O_Flower>().DamageWhiteFlower();
        }

        // In the tutorial the bar turns red at any damage and returns to the kind colour only at
        // full HP. In play it turns red only at 1 HP or less.
        if (M_GameManager.Instance.isTutorial)
        {
            tmpGauge.gameObject.GetComponent<Image>().sprite = flowerGaugeColor[5];
            tmpGauge.gameObject.GetComponent<Image>().color = Color.red;
            if (param.GetComponent<O_Flower>().hp == SettingVar.FIRST_FLOWER_HP)
            {
                tmpGauge.gameObject.GetComponent<Image>().sprite = flowerGaugeColor[(int)param.GetComponent<O_Flower>().kind];
                tmpGauge.gameObject.GetComponent<Image>().color = Color.white;
            }
        }

        else if (param.GetComponent<O_Flower>().hp <= 1)
            {
                // Red with the index-5 sprite warns that one more hit destroys the flower.
                tmpGauge.gameObject.GetComponent<Image>().sprite = flowerGaugeColor[5];
            tmpGauge.gameObject.GetComponent<Image>().color = Color.red;
        }
        else if(param.GetComponent<O_Flower>().hp > 1)
            {
                tmpGauge.gameObject.GetComponent<Image>().sprite = flowerGaugeColor[(int)param.GetComponent<O_Flower>().kind];
                tmpGauge.gameObject.GetComponent<Image>().color = Color.white;
        }
    }

    private void AllGaugeFullCharge()
    {
        // Refills every gauged flower's HP directly and resets its bar to full width and normal
        // colour. OnSetLoadFlower calls it after a continue.
        foreach (GameObject flowerObject in flower_ObjectGauge.Keys)
        {
            flowerObject.GetComponent<O_Flower>().hp = SettingVar.FIRST_FLOWER_HP;

            GameObject tmpGauge = flower_ObjectGauge[flowerObject].transform.GetChild(1).gameObject;
            tmpGauge.transform.DOScaleX(1, 0);
            tmpGauge.gameObject.GetComponent<Image>().sprite = flowerGaugeColor[(int)flowerObject.GetComponent<O_Flower>().kind];
            tmpGauge.gameObject.GetComponent<Image>().color = Color.white;
        }
    }

    private void OnSetLoadFlower()
    {
        // Rebuilds every gauge after flowers are loaded: the fill width from HP, and the child-2
        // level icon from lvSprite at the flower's level.
        foreach (GameObject flowerObject in flower_ObjectGauge.Keys)
        {
            flower_ObjectGauge[flowerObject].transform.GetChild(1).DOScaleX(1f / SettingVar.FIRST_FLOWER_HP * (flowerObject.GetComponent<O_Flower>().hp), 0);
            flower_ObjectGauge[flowerObject].transform.GetChild(2).gameObject.GetComponent<Image>().sprite = lvSprite[flowerObject.GetComponent<O_Flower>().lv];
        }

        setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();

        // Players whose best score is under 5 see every guide bubble again, while more experienced
        // players see none.
        if (M_DataManager.Instance.dbUser.bestScore < 5)
        {
            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = false;
            }
        }
        else
        {
            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = true;
            }
        }

        setsObject.GetComponent<O_Sets>().GridAlphaControl(false);

        // isOneMoreTime is consumed here, so the full refill happens only on the load that follows
        // Reward.
        if (isOneMoreTime)
        {
            isOneMoreTime = false;
            AllGaugeFullCharge();
        }
    }

    private void OnRenewWhiteGaugePosition(GameObject param)
    {
        O_Flower tmpO_Flower = param.GetComponent<O_Flower>();

        // A white flower spans two end cells. A horizontal one puts its gauge at the midpoint of
        // the two cells; a vertical one uses the end with the smaller Y, so ends (2,1) and (2,4)
        // place it at (2,1).
        if (tmpO_Flower.isWidth)
        {
       
            // The midpoint is the average of the two cells' world X and Y with Z 0, converted to
            // screen pixels.
            flower_ObjectGauge[param].transform.position = Camera.main.WorldToScreenPoint(new Vector3((setsObject.GetComponent<O_Sets>().GridToGameObject(tmpO_Flower.whiteFlowerEndGrid[0]).transform.position.x + setsObject.GetComponent<O_Sets>().GridToGameObject(tmpO_Flower.whiteFlowerEndGrid[1]).transform.position.x) * 0.5f,
                (setsObject.GetComponent<O_Sets>().GridToGameObject(tmpO_Flower.whiteFlowerEndGrid[0]).transform.position.y+ setsObject.GetComponent<O_Sets>().GridToGameObject(tmpO_Flower.whiteFlowerEndGrid[1]).transform.position.y)*0.5f, 0));        
        }
        else if (tmpO_Flower.whiteFlowerEndGrid[0].Y > tmpO_Flower.whiteFlowerEndGrid[1].Y)
        {
            flower_ObjectGauge[param].transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().GridToGameObject(tmpO_Flower.whiteFlowerEndGrid[1]).transform.position);
        }
        else
        {
            flower_ObjectGauge[param].transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().GridToGameObject(tmpO_Flower.whiteFlowerEndGrid[0]).transform.position);
        }
    }

    private void OnDestroyFlower(GameObject param)
    {
        // Listeners are removed first, so later events do not reach a flower that is about to be
        // destroyed.
        param.GetComponent<O_Flower>().RemoveEventListener();
        if (param.GetComponent<O_Flower>().kind == CANNON_KIND.LINE)
        {
            param.GetComponent<O_WhiteFlowerDamage>().RemoveEventListener();

        }
        // isDestroy marks the flower as dying while it stays in the scene for the 0.5 s shake
        // below.
        param.GetComponent<O_Flower>().isDestroy = true;
        Sprite tmpSprite;
        if (Random.Range(0, 2) == 0)
        {
            tmpSprite = flowerBottomDamageSprite1[param.GetComponent<O_Flower>().lv];
        }
        else
        {
            tmpSprite = flowerBottomDamageSprite2[param.GetComponent<O_Flower>().lv];
        }
        param.GetComponent<O_Flower>().DieFlower(tmpSprite);
        // The gauge is destroyed at once, while the flower object lives until the shake ends.
        Destroy(flower_ObjectGauge[param]);

        param.transform.DOPause();
        // DOPause stops any earlier transform tween, then a 0.5 s unscaled shake plays and its
        // OnComplete destroys the flower.
        param.transform.DOShakePosition(0.5f, 0.05f, 10).SetUpdate(true).OnComplete(() => { Destroy(param); });

        if (param.GetComponent<O_Flower>().kind !=CANNON_KIND.LINE)
        {
            // The 0.44 s and 0.45 s fades end before the 0.5 s shake, so the flower is already
            // invisible when Destroy runs.
            param.GetComponent<SpriteRenderer>().DOFade(0, 0.44f).SetUpdate(true);
            param.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.45f).SetUpdate(true);
        }
        else if (param.GetComponent<O_Flower>().kind == CANNON_KIND.LINE)
        {
            param.GetComponent<LineRenderer>().DOColor(new Color2(Color.white, Color.white), new Color2(new Color(1, 1, 1, 0), new Color(1, 1, 1, 0)), 0.44f).SetUpdate(true);
            param.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.45f).SetUpdate(true);
            param.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0, 0.45f).SetUpdate(true);
        }

        // Both map entries are removed immediately, so saving, healing and gauge loops skip this
        // flower even while it is still shaking.
        flower_ObjectGrid.Remove(param);
        flower_ObjectGauge.Remove(param);
    }

    public void PossibleClick()
    {
        // The first tap enters edit mode: time stops, create buttons are tinted by affordability,
        // play is paused and the grid opens. Later taps only refresh the layers and the grid tint.
        if(!isEdit)
        {
            Time.timeScale = 0;
            M_SoundManager.Instance.click2.Play();

            backButton.SetActive(false);

            // A kind is affordable when water is at least its creation price. For example, with
            // 120 water a price of 150 is greyed out and a price of 120 stays active.
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                if (water < flowerUpgradeWater[i])
                {
                    flowerCreateButton[i].color = Color.gray;
                    flowerCreateParentButton[i].interactable = false;
                }
                else
                {
                    flowerCreateButton[i].color = Color.white;
                    flowerCreateParentButton[i].interactable = true;
                }
            }

            M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
            isEdit = true;
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(true);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, true);

            // Before a wave starts, leaving edit mode uses the back button; during a wave the play
            // button resumes.
            if(M_GameManager.Instance.gameState == GAME_STATE.READY)
            {
                fastButton.SetActive(false);
                playButton.SetActive(false);
                backButton.SetActive(true);
            }
            else
            {
                fastButton.SetActive(false);
                playButton.SetActive(true);
                backButton.SetActive(false);
            }

            AllGauseActiveControl(true);
        }
        setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();

        // gridEventTrigger is set in OnInitGame, so this flag can only be set after a run has
        // started.
        gridEventTrigger.isPossibleClick = true;

        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        setsObject.GetComponent<O_Sets>().GridAlphaControl(true);
    }

    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    private void OnSetsObjectControl(bool param)
    {
        // Turns the whole board object on or off, for example so that give-up can take it out of
        // play.
        setsObject.SetActive(param);
    }

    public void ClickRestart()
    {
        M_SoundManager.Instance.click.Play();
        logoPanel.SetActive(true);
        logoPanelImage.DOFade(1, 0.5f).OnComplete(() => { Restart(); });
    }

    private void Restart()
    {
        // Resets the used-continue flag, removes every gauge, reloads the user and run data and
        // reloads scene 1. Both time scales are then restored to 1.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, false);
        flower_ObjectGauge.Clear();
        flower_ObjectGrid.Clear();
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }
        // Reloads the stored user and run data, so the new scene starts from what was saved.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.USER_ROAD, this, null);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_ROAD, this, null);
        oneMoreButton.image.DOColor(Color.white,0);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1);
        Time.timeScale = 1;
        DOTween.timeScale = 1;
    }
 
    public void ClickOneMore()
    {
    
   
        setsObject.SetActive(true);
        // Time scale goes back to 1 before the ad or the reward.
        Time.timeScale = 1;
        // Players who bought no-ads get the continue at once. Everyone else is sent to a rewarded
        // video through ADSManager.
        if(M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            Reward();
        }
        else
        {
            ADSManager.Instance.ShowRewardVideo();
        }
    }

    public void ClickGiveUp()
    {
        // Closes the grid, closes the pause panel through ClickPause, posts GAME_OVER, and then
        // deactivates the board.
        M_SoundManager.Instance.click.Play();
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
        ClickPause();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.GAME_OVER, this, null);
        setsObject.SetActive(false);
    }

    public void ClickTitle()
    {
        // Time scale is set to 1 first because this logo fade runs on scaled time and would not
        // move while the game is paused.
        Time.timeScale = 1;
        M_SoundManager.Instance.click.Play();
        logoPanel.SetActive(true);
        logoPanelImage.DOFade(1, 0.5f).OnComplete(() => { Title(); });
    }

    private void Title()
    {
        // The game state is set to TITLE before the maps and gauges are cleared and scene 0 loads.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.TITLE);
        flower_ObjectGauge.Clear();
        flower_ObjectGrid.Clear();
        isEdit = false;
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 0);
        Time.timeScale = 1;
        DOTween.timeScale = 1;
    }

    private void OnSpendWaterCreateFlower(int param)
    {
        // Pays the current price, then raises it. The first creation of a kind adds 50, and later
        // ones add CREATE_FLOWER_RISE_WATER times the count before the increment. With a first
        // price of 100 and a rise of 20, prices go 100, 150, 170, 210.
        water -= flowerUpgradeWater[param];
        waterText.text = water.ToString();
        if (
            flowerCreateCount[param] == 0)
        {
            flowerUpgradeWater[param] += 50;
        }
        else if (flowerCreateCount[param] != 0)
        {
            flowerUpgradeWater[param] += SettingVar.CREATE_FLOWER_RISE_WATER * flowerCreateCount[param];
        }
        flowerCreateCount[param]++;
        flowerUpgradeWaterText[param].text = flowerUpgradeWater[param].ToString();

        // Re-checks every create button against the new balance, because one purchase can make
        // several kinds unaffordable.
        for (int i = 0; i < flowerUpgradeWater.Length; i++)
        {
            if (water < flowerUpgradeWater[i])
            {
                flowerCreateButton[i].color = Color.gray;
                flowerCreateParentButton[i].interactable = false;
            }
            else
            {
                flowerCreateButton[i].color = Color.white;
                flowerCreateParentButton[i].interactable = true;
            }
        }
    }

    private void SpendWaterSendCreate(int param)
    {
        // Passing 0 changes nothing on the balance and only re-checks which kinds are affordable,
        // which is why many callers pass 0 after changing water themselves.
        water -= param;
        waterText.text = water.ToString();

        for (int i = 0; i < flowerUpgradeWater.Length; i++)
        {
            if (water < flowerUpgradeWater[i])
            {
                flowerCreateButton[i].color = Color.gray;
                flowerCreateParentButton[i].interactable = false;
            }
            else
            {
                flowerCreateButton[i].color = Color.white;
                flowerCreateParentButton[i].interactable = true;
            }
        }
    }

    private void OnSelectFlower(GameObject param)
    {
        nowSelectFlower = param.GetComponent<O_Flower>();

        // The heal cost is FLOWER_HEAL_WATER for each missing HP. With a rate of 20 and 2 HP
        // missing it is 40, and a flower at full HP costs 0.
        nowHealWater = SettingVar.FLOWER_HEAL_WATER * (SettingVar.FIRST_FLOWER_HP - nowSelectFlower.hp);
        if (nowHealWater <= 0)
        {
            nowHealWater = 0;
        }
        flowerHealText.text = nowHealWater.ToString();

        nowUpgradeWater = 0;

        // Levels run 0 to 4, and the cost table is read only below 4. At level 4 the cost stays 0
        // and the text shows Max.
        if (nowSelectFlower.lv < 4)
        {
            nowUpgradeWater = SettingVar.FLOWER_UPGRADE_WATER[(int)nowSelectFlower.kind, nowSelectFlower.lv];
        }

        flowerUpgradeText.text = nowUpgradeWater.ToString();

        if (nowSelectFlower.lv >= 4)
        {
            flowerUpgradeText.text = "Max";
        }

        // Upgrade is blocked at maximum level or when water is short. Heal below is blocked at
        // full HP or when water is short.
        if (nowSelectFlower.lv >= 4 || nowUpgradeWater > water)
        {
            flowerUpgradeButton.interactable = false;
        }
        else
        {
            flowerUpgradeButton.interactable = true;
        }

        if (nowSelectFlower.hp >= SettingVar.FIRST_FLOWER_HP || water < nowHealWater)
        {
            flowerHealButton.interactable = false;
        }
        else
        {
            flowerHealButton.interactable = true;
        }

        flowerSelectPanel.SetActive(true);
        motherSelectPanel.SetActive(false);
        setsObject.GetComponent<O_Sets>().SelectGridAlphaControl(nowSelectFlower.grid);
    }

   private void OnSelectMother()
    {
        // Prices are recomputed every time the mother panel opens, because flower HP and water
        // change between selections.
        RenewMotherSelectPanel();
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(true);
        setsObject.GetComponent<O_Sets>().SelectMotherGridAlphaControl();
    }

    void CreateMotherGauge()
    {
        // The mother gauge sits on grid cell (3,4). It uses the flower gauge prefab with the
        // mother sprite, and its level icon (child 2) is hidden.
        motherGauge = Instantiate(gaugePref, Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(3, 4)].gameObject.transform.position), Quaternion.identity, gaugeParentPanel.transform);

        motherGauge.transform.GetChild(1).GetComponent<Image>().sprite = motherHpSprite;
        motherGauge.transform.GetChild(0).GetComponent<Image>().raycastTarget = false;
        motherGauge.transform.GetChild(1).GetComponent<Image>().raycastTarget = false;

        motherGauge.transform.GetChild(2).gameObject.SetActive(false);

        // Width is motherHp over FIRST_MOTHER_HP, applied at once.
        motherGauge.transform.GetChild(1).DOScaleX(1f / SettingVar.FIRST_MOTHER_HP * motherHp, 0);
    }

    void OnChangeMotherGauge(bool isHeal)
    {
        Transform tmp = motherGauge.transform.GetChild(1);

        if (!isHeal)//체력이 깎일때
        {
            M_SoundManager.Instance.breakSound.Play();
            motherHp--;

            // Reaching 0 HP posts GAME_OVER. The bar is rescaled only for HP of 0 or more, so
            // further hits below 0 leave it at zero width instead of a negative scale.
            if (motherHp <= 0)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.GAME_OVER, this, null);
            }
            if (motherHp >= 0)
                tmp.DOScaleX(1f / SettingVar.FIRST_MOTHER_HP * motherHp, 0);
        }
        else//체력이 회복될 때
        {
            // Healing adds one HP. The heal button's interactable state is what keeps this at or
            // below FIRST_MOTHER_HP, since no cap is applied here.
            motherHp++;
            M_SoundManager.Instance.flowerHeal.Play();
            tmp.DOScaleX(1f / SettingVar.FIRST_MOTHER_HP * motherHp, 0);
        }
    }

    private void OnHitMotherActiveGauge()
    {
        // Pauses earlier fades, flashes the bar to full opacity in 0.2 s and then fades it out
        // over 5 s on scaled time, so the fade-out stops while the game is paused.
        motherGauge.transform.GetChild(0).GetComponent<Image>().DOPause();
        motherGauge.transform.GetChild(1).GetComponent<Image>().DOPause();
        motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(0, 5); });
        motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(0, 5); });
    }

    void RenewMotherSelectPanel()
    {
        // The mother heal price is fixed, but the text shows 0 when the mother is already at full
        // HP.
        nowMotherHeal = SettingVar.MOTHER_HEAL_WATER;
        motherHealText.text = nowMotherHeal.ToString();

        if (motherHp == SettingVar.FIRST_MOTHER_HP)
        {
            motherHealText.text = "0";
        }

        nowAllHeal = 0;
        // Sums the missing HP across all gauged flowers, then multiplies by FLOWER_HEAL_WATER.
        // Missing HP of 1 and 2 at a rate of 20 gives 60.
        foreach (GameObject key in flower_ObjectGauge.Keys)
        {
            O_Flower tmpO_Flower = key.GetComponent<O_Flower>();

            nowAllHeal += SettingVar.FIRST_FLOWER_HP - tmpO_Flower.hp;
        }

        nowAllHeal = nowAllHeal * SettingVar.FLOWER_HEAL_WATER;
        allHealText.text = nowAllHeal.ToString();


        // Mother heal needs enough water and an HP below full. All-heal needs enough water and a
        // non-zero cost, so it stays off when no flower is damaged.
        if (water >= nowMotherHeal && motherHp < SettingVar.FIRST_MOTHER_HP)
        {
            motherHealButton.interactable = true;
        }
        else
        {
            motherHealButton.interactable = false;
        }

        if (water >= nowAllHeal && nowAllHeal != 0)
        {
            allHealButton.interactable = true;
        }
        else
        {
            allHealButton.interactable = false;
        }
    }

    public void ClickAllHeal()
    {
        M_SoundManager.Instance.flowerHeal.Play();
        // Calls HealFlower on every gauged flower, then pays the price computed when the panel was
        // last refreshed.
        foreach (GameObject key in flower_ObjectGauge.Keys)
        {
            key.GetComponent<O_Flower>().HealFlower();
        }

        // The price is subtracted here, and SpendWaterSendCreate(0) only re-checks the create
        // buttons.
        water -= nowAllHeal;
        waterText.text = water.ToString();
        SpendWaterSendCreate(0);

        RenewMotherSelectPanel();
    }

    public void ClickMotherHeal()
    {
        M_SoundManager.Instance.flowerHeal.Play();
        // Raises mother HP by one through the same handler used for the heal event, then pays
        // nowMotherHeal and refreshes the panel prices.
        OnChangeMotherGauge(true);

        water -= nowMotherHeal;
        waterText.text = water.ToString();
        SpendWaterSendCreate(0);

        RenewMotherSelectPanel();
    }

    public void ClickTutorialSkip()
    {
        // Leaves edit mode and closes the grid, as ClickBack does. It then ends the Tutorial loop,
        // removes every gauge and clears the maps, clears the first-time flag and reloads scene 1
        // behind the logo.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
        isEdit = false;
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        setsObject.GetComponent<O_Sets>().ResetSettable(false);
        OnCreateFlowerSendUI();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);

        AllGauseActiveControl(false);

        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);

        // Forcing 26 stops the Tutorial loop on its next check, so it does not keep driving the
        // finger after a skip.
        tutorialIndex = 26;
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }

        flower_ObjectGrid.Clear();
        flower_ObjectGauge.Clear();

        // Clears isFirst before the reload, so the next OnInitGame takes the normal path.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_FIRST, this, false);
        M_GameManager.Instance.isTutorial = false;
        setsObject.GetComponent<O_Sets>().isTutorial = false;
        logoPanel.SetActive(true);
        // The logo fade uses unscaled time because edit mode may have left Time.timeScale at 0.
        // The time scale is restored just before the scene change.
        logoPanelImage.DOFade(1, 0.5f).SetUpdate(true).OnComplete(() => { Time.timeScale = 1; M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1); });
    }

    public void ClickHowTo()
    {
        // Starts the tutorial again from the game. It clears the board the same way as a skip,
        // sets isFirst back to true and reloads scene 1, so the next OnInitGame takes the tutorial
        // branch.
        tutorialIndex = 1;
        tmpTutorialIndex = 1;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
        isEdit = false;
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        setsObject.GetComponent<O_Sets>().ResetSettable(false);
        OnCreateFlowerSendUI();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);

        AllGauseActiveControl(false);

        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);

        setsObject.GetComponent<O_Sets>().isTutorial = true;
        M_GameManager.Instance.isTutorial = true;
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }
        flower_ObjectGrid.Clear();
        flower_ObjectGauge.Clear();

        M_SoundManager.Instance.click.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_FIRST, this, true);
        logoPanel.SetActive(true);
        logoPanelImage.DOFade(1, 0.5f).SetUpdate(true).OnComplete(() => { M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1); });
    }

    public void ClickInApp(bool tmp)
    {
        M_SoundManager.Instance.click.Play();
        // The slide is a coroutine because the three buttons start 0.03 s apart.
        StartCoroutine(InApp(tmp));
    }

    public IEnumerator InApp(bool tmp)
    {
        // Opening slides the three buttons to local X 0.5, one after another; closing slides them
        // back to the recorded world X and then deactivates the panel. These tweens and waits use
        // scaled time.
        if (tmp)
        {
            isInApp = true;
            inAppPanel.SetActive(true);
            inAppPanelImage.DOFade(0.8f, 0.5f);
            InAppPanelButton[0].transform.DOLocalMoveX(0.5f, 0.2f);
            yield return new WaitForSeconds(0.03f);
            InAppPanelButton[1].transform.DOLocalMoveX(0.5f, 0.2f);
            yield return new WaitForSeconds(0.03f);
            InAppPanelButton[2].transform.DOLocalMoveX(0.5f, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            isInApp = false;
            inAppPanelImage.DOFade(0, 0.5f);
            InAppPanelButton[0].transform.DOMoveX(firstInAppButton.x, 0.2f);
            yield return new WaitForSeconds(0.03f);
            InAppPanelButton[1].transform.DOMoveX(firstInAppButton.x, 0.2f);
            yield return new WaitForSeconds(0.03f);
            InAppPanelButton[2].transform.DOMoveX(firstInAppButton.x, 0.2f);
            yield return new WaitForSeconds(0.2f);
            inAppPanel.SetActive(false);
        }
    }

    public void ClickPause()
    {
        M_SoundManager.Instance.click.Play();
        // Pause() runs synchronously up to its first yield, so it reads isPause before this method
        // flips it. The branch it takes therefore matches the panel opening or closing.
        if (!isPause)
        {
            StartCoroutine(Pause());
            pausePanel.SetActive(true);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
            isPause = true;
        }
        else
        {
            StartCoroutine(Pause());
            // Gameplay stays paused while edit mode is open, because edit mode holds its own
            // pause.
            if(!isEdit)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
            }
            isPause = false;
            Time.timeScale = 1;
            DOTween.timeScale = 1;

            // setsObject can be null or destroyed between scenes, so the layer refresh runs only
            // when the reference is set.
            if(setsObject!=null)
            {
                setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();
            }
        }
    }

    public IEnumerator Pause()
    {
        // isPossiblePause locks this coroutine for the full slide. Opening moves the five buttons
        // to local X 0.5, 0.03 s apart; closing returns them to firstPauseButton.x and then hides
        // the panel.
        if (!isPause && isPossiblePause)
        {
            isPossiblePause = false;
            pausePanelImage.DOFade(1, 0.5f).SetUpdate(true);
            pausePanelButton[0].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[1].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[2].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[3].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[4].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.2f);
            isPossiblePause = true;
        }
        else if (isPause && isPossiblePause)
        {
            isPossiblePause = false;
            pausePanelImage.DOFade(0, 0.5f).SetUpdate(true);
            pausePanelButton[0].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[1].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[2].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[3].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.03f);
            pausePanelButton[4].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.2f);
            isPossiblePause = true;
            pausePanel.SetActive(false);
        }

        yield return null;
    }

    public void ClickEdit()
    {
        M_SoundManager.Instance.click.Play();
        // Toggles edit mode. Entering stops time, tints the create buttons, pauses play, opens the
        // grid and shows the gauges. Leaving restores time, cancels the picked kind, closes the
        // grid and hides the gauges.
        if (!isEdit)
        {
            Time.timeScale = 0;
            backButton.SetActive(false);

            for (int i = 0; i<flowerUpgradeWater.Length; i++)
            {
                if (water < flowerUpgradeWater[i])
                {
                    flowerCreateButton[i].color = Color.gray;
                    flowerCreateParentButton[i].interactable = false;
                }
                else
                {
                    flowerCreateButton[i].color = Color.white;
                    flowerCreateParentButton[i].interactable = true;
                }
            }

            M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
            isEdit = true;
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(true);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, true);

         
            // Before a wave, edit mode shows the back button; during a wave it shows play, which
            // resumes the wave.
            if (M_GameManager.Instance.gameState == GAME_STATE.READY)
            {
                fastButton.SetActive(false);
                playButton.SetActive(false);
                backButton.SetActive(true);
            }
            else
            {
                fastButton.SetActive(false);
                playButton.SetActive(true);
                backButton.SetActive(false);
            }

            AllGauseActiveControl(true);
        }
        else
        {
            // Leaving clears both the selection on the board (ResetSettable) and the picked create
            // button (OnCreateFlowerSendUI).
            Time.timeScale = 1;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
            isEdit = false;
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
            setsObject.GetComponent<O_Sets>().ResetSettable(false);
            OnCreateFlowerSendUI();
            M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);

            AllGauseActiveControl(false);

            Time.timeScale = 1;
            DOTween.timeScale = 1;
        }
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
    }

    public void ClickBack()
    {
        M_SoundManager.Instance.click.Play();
        // Leaves edit mode and returns to the ready layout with play visible. Any half-placed
        // white flower is cancelled.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
        isEdit = false;
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        setsObject.GetComponent<O_Sets>().ResetSettable(false);
        OnCreateFlowerSendUI();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
        AllGauseActiveControl(false);
        Time.timeScale = 1;
        DOTween.timeScale = 1;
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        fastButton.SetActive(false);
        playButton.SetActive(true);
        backButton.SetActive(false);

        setsObject.GetComponent<O_Sets>().CancelWhiteFlower();
        setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();
    }

    public void ClickStartGame()
    {
        M_SoundManager.Instance.click.Play();
        AllGauseActiveControl(false);
        // From any state other than PLAY, this switches to PLAY and posts START_GAME; if edit mode
        // was open it is closed first. During PLAY it only closes edit mode and resumes.
        if (M_GameManager.Instance.gameState != GAME_STATE.PLAY)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.PLAY);

            // START_GAME is posted after edit mode is closed, so the wave begins with the grid
            // shut and time running.
            if (!isEdit)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.START_GAME, this, null);

                Time.timeScale = 1;
                DOTween.timeScale = 1;
            }
            else
            {
                backButton.SetActive(true);
                
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
                isEdit = false;
                setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
                setsObject.GetComponent<O_Sets>().ResetSettable(false);
                OnCreateFlowerSendUI();
                M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
                flowerSelectPanel.SetActive(false);
                motherSelectPanel.SetActive(false);

                M_EventManager.Instance.PostNotification(EVENT_TYPE.START_GAME, this, null);

                Time.timeScale = 1;
                DOTween.timeScale = 1;
            }

            setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();

            fastButton.SetActive(true);
            playButton.SetActive(false);
            backButton.SetActive(false);
        }
        else if (M_GameManager.Instance.gameState == GAME_STATE.PLAY)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
            isEdit = false;
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
            setsObject.GetComponent<O_Sets>().ResetSettable(false);

            // Resuming mid-wave cancels a half-placed white flower, so it cannot be finished
            // during play.
            setsObject.GetComponent<O_Sets>().CancelWhiteFlower();

            OnCreateFlowerSendUI();
            M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);

            AllGauseActiveControl(false);

            Time.timeScale = 1;
            DOTween.timeScale = 1;
            flowerSelectPanel.SetActive(false);
            motherSelectPanel.SetActive(false);

            fastButton.SetActive(true);
            playButton.SetActive(false);
            backButton.SetActive(false);
          
            setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();
        }
    }

    public void ClickFast()
    {
        // Fast mode speeds up both Unity time and DOTween by FAST_SPEED and tells other listeners
        // through FAST_SPEED true. ClickFastCancel undoes all three.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.FAST_SPEED, this, true);
        Time.timeScale = SettingVar.FAST_SPEED;
        DOTween.timeScale = SettingVar.FAST_SPEED;
    }

    public void ClickFastCancel()
    {
        M_EventManager.Instance.PostNotification(EVENT_TYPE.FAST_SPEED, this, false);
        // Called on wave clear and game over as well as from the button, so the next wave always
        // starts at normal speed.
        Time.timeScale = 1;
        DOTween.timeScale = 1;
    }

    public void ClickFlowerMove()
    {
        M_SoundManager.Instance.click.Play();
        // Posts MOVE_FLOWER and closes both selection panels.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_FLOWER, this, false);

        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
    }

    public void ClickFlowerSell()
    {
        // Preview of the refund: 50 plus row 0 of FLOWER_UPGRADE_WATER for each level below the
        // flower's level. Level 2 gives 50 + table[0,0] + table[0,1], the same sum SellGainWater
        // pays out.
        int tmpSellPrice = 0;
        tmpSellPrice += 50;
        for (int i = 0; i < nowSelectFlower.lv; i++)
        {
            tmpSellPrice += SettingVar.FLOWER_UPGRADE_WATER[0, i];
        }
        sellPriceText.text = tmpSellPrice.ToString();

        SellActive(true);
    }

    public void ClickSellYes()
    {
        M_SoundManager.Instance.click.Play();
        // The refund runs before SELL_FLOWER is posted, so nowSelectFlower still holds its kind
        // and level when the price is lowered.
        SellGainWater(nowSelectFlower);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SELL_FLOWER, this, nowSelectFlower);

        // The gauge and both map entries are removed before the object is destroyed, so no later
        // loop meets a destroyed key.
        Destroy(flower_ObjectGauge[nowSelectFlower.gameObject]);
        flower_ObjectGauge.Remove(nowSelectFlower.gameObject);
        flower_ObjectGrid.Remove(nowSelectFlower.gameObject);
        nowSelectFlower.RemoveEventListener();
        // Listeners are removed before SellLineOrAggro runs and before the object is destroyed at
        // the end of the frame.
        nowSelectFlower.SellLineOrAggro();
        if (nowSelectFlower.kind == CANNON_KIND.LINE)
        {
            nowSelectFlower.gameObject.GetComponent<O_WhiteFlowerDamage>().RemoveEventListener();
        }
        Destroy(nowSelectFlower.gameObject);
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        SellActive(false);
    }

    public void ClickSellNo()
    {
        SellActive(false);
    }

    /// <summary>
    /// 꽃판매 후 생성 가격과 강화에 쓴 물을 돌려주고 생성 가격을 되돌린다
    /// </summary>
    void SellGainWater(O_Flower tmp)
    {
        // Refunds 50 plus row 0 of FLOWER_UPGRADE_WATER for each level reached, matching the
        // amount ClickFlowerSell showed.
        water += 50;
        for (int i = 0; i < tmp.lv; i++)
        {
            water += SettingVar.FLOWER_UPGRADE_WATER[0, i];
        }

        waterText.text = water.ToString();

        // One fewer flower of this kind lowers its creation price.
        flowerCreateCount[(int)tmp.kind]--;
        if (flowerCreateCount[(int)tmp.kind] == 0)
        {
            flowerUpgradeWater[(int)tmp.kind] = SettingVar.FIRST_CREATE_FLOWER_WATER[(int)tmp.kind];
        }
        else if (flowerCreateCount[(int)tmp.kind] != 0)
        {
            // This undoes the last rise by subtracting CREATE_FLOWER_RISE_WATER times the count
            // that remains after the decrement. That is the same amount OnSpendWaterCreateFlower
            // added when the count had that value. At zero the price resets to the first price.
            flowerUpgradeWater[(int)tmp.kind] = flowerUpgradeWater[(int)tmp.kind] - SettingVar.CREATE_FLOWER_RISE_WATER * flowerCreateCount[(int)tmp.kind];
        }

        flowerUpgradeWaterText[(int)tmp.kind].text = flowerUpgradeWater[(int)tmp.kind].ToString();

        SpendWaterSendCreate(0);
    }

    public void ClickFlowerUpgrade()
    {
        M_SoundManager.Instance.flowerUpgrade.Play();
        // A non-LINE flower upgrades in place: its level icon is set to the next sprite,
        // UPGRADE_FLOWER is posted, the cost is paid through OnUpgradeWaterText and the panel is
        // refreshed. A LINE flower hands off to WHITE_FLOWER_UPGRADE instead.
        if (nowSelectFlower.kind != CANNON_KIND.LINE)
        {
            int tmpNowLv = nowSelectFlower.lv;
            // Uses the level read before the upgrade event plus one, so a flower at level 1 shows
            // lvSprite[2].
            flower_ObjectGauge[nowSelectFlower.gameObject].transform.GetChild(2).GetComponent<Image>().sprite = lvSprite[tmpNowLv + 1];//이미지 바꿔주기

            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_FLOWER, this, false);
            OnUpgradeWaterText();
            OnSelectFlower(nowSelectFlower.gameObject);
            // A flower that was at level 3 reaches the maximum level 4, so it is reported as
            // complete.
            if (tmpNowLv == 3)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER, this, (int)nowSelectFlower.kind);
            }
        }
        else if (nowSelectFlower.kind == CANNON_KIND.LINE)
        {
            // The selection panel closes because the white-flower upgrade goes on through the
            // board; UPGRADE_WHITE_FLOWER_LV_TEXT later updates its icon.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.WHITE_FLOWER_UPGRADE, this, nowSelectFlower);
            flowerSelectPanel.SetActive(false);
            motherSelectPanel.SetActive(false);
        }

        setsObject.GetComponent<O_Sets>().FlowerObjectLayerSelect(nowSelectFlower.gameObject);
    }

    private void OnUpgradeWhiteFlowerLvText()
    {
        // Updates the level icon of a selected LINE flower and reports completion when it moves up
        // from level 3, mirroring the non-LINE branch of ClickFlowerUpgrade.
        if (nowSelectFlower.kind == CANNON_KIND.LINE)
        {
            int tmpNowLv = nowSelectFlower.lv;
            flower_ObjectGauge[nowSelectFlower.gameObject].transform.GetChild(2).GetComponent<Image>().sprite = lvSprite[tmpNowLv + 1];//이미지 바꿔주기
            
            if (tmpNowLv == 3)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER, this, (int)CANNON_KIND.LINE);
            }
        }

    }

    private void OnUpgradeWaterText()
    {
        // Pays the cost stored when the flower was selected. This handler also answers
        // UPGRADE_WATER_TEXT, so each such event spends nowUpgradeWater again.
        SpendWaterSendCreate(nowUpgradeWater);
        int tmpWater = 0;

        // The next cost is read at the flower's level after the upgrade. Level 4 has no entry, so
        // the text shows Max and the button is disabled.
        if (nowSelectFlower.lv < 4)
            tmpWater = SettingVar.FLOWER_UPGRADE_WATER[(int)nowSelectFlower.kind, nowSelectFlower.lv];

        flowerUpgradeText.text = tmpWater.ToString();

        if (nowSelectFlower.lv >= 4)
        {
            flowerUpgradeText.text = "Max";
        }

        if (nowSelectFlower.lv >= 4 || tmpWater > water)
        {
            flowerUpgradeButton.interactable = false;
        }
        else
        {
            flowerUpgradeButton.interactable = true;
        }
    }

    public void ClickFlowerHeal()
    {
        M_SoundManager.Instance.flowerHeal.Play();
        // HEAL_FLOWER is posted and the panels close before the cost is paid. The button check
        // below then uses the remaining water.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.HEAL_FLOWER, this, false);
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        SpendWaterSendCreate(nowHealWater);
        if (nowSelectFlower.hp >= SettingVar.FIRST_FLOWER_HP || water < nowHealWater)
        {
            flowerHealButton.interactable = false;
        }
        else
        {
            flowerHealButton.interactable = true;
        }
    }

    public void ClickCancelEdit()
    {
        M_SoundManager.Instance.click.Play();
    }

    public void ClickCancelPause()
    {
        M_SoundManager.Instance.click.Play();
        // Only posts the unpause event; the pause panel and isPause stay as they are.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
    }

    public void ClickChangeCannon(int cannonKind)
    {
        // Stores the chosen cannon kind on the game manager and reloads scene 0 at normal speed.
        M_GameManager.Instance.nowCannon = (CANNON_KIND)cannonKind;
        Time.timeScale = 1;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 0);
    }

    public void ClickPickFlower(int cannonKind)
    {
        M_SoundManager.Instance.click.Play();
        PossibleClick();
        // All create icons shrink back to 0.7 scale, and the chosen one is then grown to 1.
        for (int i = 0; i < flowerCreateButton.Length; i++)
        {
            flowerCreateButton[i].transform.DOPause();
            flowerCreateButton[i].transform.DOScale(0.7f, 0.2f).SetUpdate(true);
        }
        // Tapping the selected kind again deselects it and reopens the empty grid. Switching to
        // another kind first cancels a half-placed white flower.
        if ((int)nowSelectCreateFlower == cannonKind)
        {
            if (nowSelectCreateFlower == CANNON_KIND.LINE)
            {
                setsObject.GetComponent<O_Sets>().CancelWhiteFlower();
            }
            setsObject.GetComponent<O_Sets>().ResetSettable(false);
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(true);
            nowSelectCreateFlower = CANNON_KIND.EMPTY;
        }
        else
        {
            if (nowSelectCreateFlower == CANNON_KIND.LINE)
            {
                setsObject.GetComponent<O_Sets>().CancelWhiteFlower();
            }
            flowerCreateButton[cannonKind].transform.DOScale(1, 0.2f).SetUpdate(true);
            setsObject.GetComponent<O_Sets>().ClickPickFlower(cannonKind);
            nowSelectCreateFlower = (CANNON_KIND)cannonKind;
        }
    }

    public void ClickBGMControl()
    {
        // The sprite flips at once; the saved flag changes through the event, and the next tap
        // reads that updated flag.
        if(M_DataManager.Instance.dbUser.isBGMMute)
        {
            musicSoundButton.sprite = BGMOnSprite;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, false);
        }
        else
        {
            musicSoundButton.sprite = BGMOffSprite;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, true);
        }
    }

    public void ClickEffectControl()
    {
        if(M_DataManager.Instance.dbUser.isEffectMute)
        {
            effectSoundButton.sprite = EffectOnSprite;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, false);
        }
        else
        {
            effectSoundButton.sprite = EffectOffSprite;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, true);
        }
    }

    private void OnCreateFlowerSendUI()
    {
        // Clears the create bar: every icon shrinks to 0.7 scale and no kind stays picked. Leaving
        // edit mode calls this in several places.
        for (int i = 0; i < flowerCreateButton.Length; i++)
        {
            flowerCreateButton[i].transform.DOPause();
            flowerCreateButton[i].transform.DOScale(0.7f, 0.2f).SetUpdate(true);
        }
        nowSelectCreateFlower = CANNON_KIND.EMPTY;
    }

  

    private void GameOverFadeControl(bool isActive)
    {
        if (isActive)
        {
            // The continue button is usable only if no reward ad has been used this run. Reward
            // sets the seen flag and Restart clears it, so each run gets one continue.
            if (!M_DataManager.Instance.dbUser.isSeenAds)
            {
                oneMoreButton.interactable = true;
                // The button's Button component is turned on only when its fade completes, so a
                // tap during the fade-in does nothing.
                oneMoreButton.image.DOFade(1, 0.2f).SetUpdate(true).OnStepComplete(() => { oneMoreButton.image.color = Color.white; }).SetUpdate(true).OnComplete(() => { oneMoreButton.enabled = true; });
            }
            else if (M_DataManager.Instance.dbUser.isSeenAds)
            {
                // With the ad already used, the button is greyed and non-interactable, and its
                // component stays disabled from the last reset.
                oneMoreButton.image.DOColor(Color.gray, 0.2f).SetUpdate(true);
                oneMoreButton.interactable = false;
                oneMoreButton.image.DOFade(1, 0.2f).SetUpdate(true);
            }
            waveResultScore.DOFade(1, 0.2f).SetUpdate(true);
            bestResultScore.DOFade(1, 0.2f).SetUpdate(true);
            creditButton.DOFade(1, 0.2f).SetUpdate(true);
            homeButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { homeButton.enabled = true; });
            shareButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { shareButton.enabled = true; });
            rankingButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { rankingButton.enabled = true; });
            achievementButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { achievementButton.enabled = true; });
        }
        else if (!isActive)
        {
            // Components are disabled before the zero-length fades make everything transparent, so
            // hidden buttons cannot be clicked.
            homeButton.enabled = false;
            oneMoreButton.enabled = false;
            shareButton.enabled = false;
            rankingButton.enabled = false;
            achievementButton.enabled = false;
            waveResultScore.DOFade(0, 0).SetUpdate(true);
            bestResultScore.DOFade(0, 0).SetUpdate(true);
            homeButton.image.DOFade(0, 0).SetUpdate(true);
            oneMoreButton.image.DOFade(0, 0).SetUpdate(true);
            shareButton.image.DOFade(0, 0).SetUpdate(true);
            rankingButton.image.DOFade(0, 0).SetUpdate(true);
            achievementButton.image.DOFade(0, 0).SetUpdate(true);
            gameOverLayer.DOFade(0, 0).SetUpdate(true);
            creditButton.DOFade(0, 0).SetUpdate(true);
        }
    }

    public void ClickCreditActive(bool isActive)
    {
        if(isActive)
        {
            creditPanel.SetActive(true);
        }
        else
        {
            creditPanel.SetActive(false);
        }
    }

    private void AllGauseActiveControl(bool isActive)
    {
        // Fades the background, fill and level icon of every flower gauge, plus the mother gauge
        // when it exists, in or out over 0.2 s of unscaled time. Running fades are paused first so
        // a quick toggle cannot leave two fades on one image.
        if (isActive)
        {
            foreach (GameObject key in flower_ObjectGauge.Values)
            {
                key.transform.GetChild(0).GetComponent<Image>().DOPause();
                key.transform.GetChild(1).GetComponent<Image>().DOPause();
                key.transform.GetChild(2).GetComponent<Image>().DOPause();
                key.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
                key.transform.GetChild(1).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
                key.transform.GetChild(2).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
            }

            if(motherGauge!=null)
            {
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
            }
        }
        else if (!isActive)
        {
            foreach (GameObject key in flower_ObjectGauge.Values)
            {
                key.transform.GetChild(0).GetComponent<Image>().DOPause();
                key.transform.GetChild(1).GetComponent<Image>().DOPause();
                key.transform.GetChild(2).GetComponent<Image>().DOPause();
                key.transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
                key.transform.GetChild(1).GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
                key.transform.GetChild(2).GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
            }

            if (motherGauge != null)
            {
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
            }
        }
    }

    private void OnHitFlowerActiveGause(GameObject param)
    {
        // Shows the gauge briefly when a flower is hit: it fades up in 0.2 s and then down over 5
        // s on scaled time. The lambdas look up the gauge again when the first fade ends.
        flower_ObjectGauge[param].transform.GetChild(0).GetComponent<Image>().DOPause();
        flower_ObjectGauge[param].transform.GetChild(1).GetComponent<Image>().DOPause();
        flower_ObjectGauge[param].transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { flower_ObjectGauge[param].transform.GetChild(0).GetComponent<Image>().DOFade(0, 5); });
        flower_ObjectGauge[param].transform.GetChild(1).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { flower_ObjectGauge[param].transform.GetChild(1).GetComponent<Image>().DOFade(0, 5); });
    }

    private void OnActiveGause(GameObject param,bool isAll)
    {

    }

    

    public void ClickBuyNoAds()
    {
        // Requests the no-ads purchase from IapManager with argument 0.
        IapManager.Instance.BuyNOADS(0);
    }

    public void ClickRestore()
    {
        IapManager.Instance.RestorePurchases();
    }

    public void ClickAchivements()
    {
        SocialPlatformManager.Instance.ShowAchivements();
    }

    public void ClickLeaderBoard()
    {
        SocialPlatformManager.Instance.ShowLeaderBoard();
    }

    public void ClickLike()
    {
        Application.OpenURL("https://www.facebook.com/taltatix/");
    }

    public void ClickStar()
    {
        Application.OpenURL("market://details?id=com.example.Flowar");
    }

    public void ClickShare()
    {
        // Delegates capture and sharing to the UniShare component found in AfterAwake.
        uniShare.TakeScreenshotAndShare();
    }

    public void Reward()
    {
        // Carries out the continue: removes every gauge (the scene reload recreates the flowers),
        // records the ad as seen, returns to READY with saved data present and posts ONE_MORE. It
        // then restores the in-game layout and reloads scene 1 with isOneMoreTime set, so the
        // flowers come back at full HP.
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }

        flower_ObjectGauge.Clear();
        flower_ObjectGrid.Clear();

        M_SoundManager.Instance.click.Play();

        // Setting the seen flag here turns off the continue button the next time
        // GameOverFadeControl shows it.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, true);

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.READY);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_HAVE_DATA, this, true);
        Time.timeScale = 1;
        DOTween.timeScale = 1;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ONE_MORE, this, null);

        GameOverFadeControl(false);

        isPause = false;
        isEdit = false;
        inGamePanel.SetActive(true);
        titlePanel.SetActive(false);
        waveClearPanel.SetActive(false);
        pausePanel.SetActive(false);
        playButton.SetActive(true);
        backButton.SetActive(false);
        fastButton.SetActive(false);
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        nowSelectCreateFlower = CANNON_KIND.EMPTY;
        // Pieces 1 to 5 slide home here. Piece 0 slides last, and its OnComplete deactivates the
        // game-over panel.
        for (int i = 1; i < gameOverImage.Length; i++)
        {
            gameOverImage[i].transform.DOMove(firstGameOverImage[i], 0.25f).SetUpdate(true);
        }

        foreach (var tmpPair in flower_ObjectGauge)
        {
            var flowerObject = tmpPair.Key;

            if (flowerObject.GetComponent<O_Flower>().kind != CANNON_KIND.LINE)
            {
                flowerObject.GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flowerObject.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.white, SettingVar.GAME_OVER_STOP_DELAY);
            }
            else if (flowerObject.GetComponent<O_Flower>().kind == CANNON_KIND.LINE)
            {
                flowerObject.GetComponent<LineRenderer>().DOColor(new Color2(Color.black, Color.black), new Color2(Color.white, Color.white), SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flowerObject.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.white, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flowerObject.transform.GetChild(1).GetComponent<SpriteRenderer>().DOColor(Color.white, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
        }

        // The scene reload rebuilds the board from saved data, and OnSetLoadFlower then refills
        // the flowers because isOneMoreTime is set.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1);
        Time.timeScale = 1;
        DOTween.timeScale = 1;
        gameOverImage[0].transform.DOMove(firstGameOverImage[0], 0.25f).SetUpdate(true).OnComplete(() => { gameOverPanel.SetActive(false); });
 
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this,false);
        // Set after everything else, so the next OnSetLoadFlower refills every loaded flower and
        // then clears the flag.
        isOneMoreTime = true;
    }

    public void showBanner()
    {
        ADSManager.Instance.ShowBanner();
    }

    public void hideBanner()
    {
        ADSManager.Instance.HideBanner();
    }
    #endregion 커스텀 이벤트 함수
}
