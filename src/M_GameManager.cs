/*
 * Drives the app's top level. It survives scene loads, owns a StateManager with Title, Stage and
 * Store states, and holds shared flags that other code reads through Instance, as M_DataManager
 * does with gameState. Start loads user settings by event, applies mute and banner choices, loads
 * progress, and then opens scene 1 if saved progress exists or scene 0 otherwise. A scene change
 * clears every listener except INIT_EVENT_LISTENER_IN_MANAGER, switches state, loads the scene
 * asynchronously, and then posts that event so managers re-register before scene-specific init
 * events go out.
 */
using System.Collections;
using System.Collections.Generic;

using ZennoVia;
using UnityEngine;
using UnityEngine.SceneManagement;

public class M_GameManager : MonoBehaviour, IEventListener, IStateObject {

    // singleton
    private static M_GameManager instance = null;
    public static M_GameManager Instance {
        get { return instance; }
        set { }
    }

    /// <summary>
    /// Constructing the enum with new yields its zero value.
    /// </summary>
    public EnumList.CANNON_KIND nowCannon = new EnumList.CANNON_KIND();
    StateManager M_gameManager;
    State S_gameManager_Stage;
    State S_gameManager_Title;
    State S_gameManager_Store;

    public bool isTutorial = false;
    public bool isPause = false;
    public bool isFast = false;
    /// <summary>
    /// Set to READY by INIT_GAME and to any value by CHANGE_GAME_STATE; while it is OVER,
    /// M_DataManager stops replacing its in-memory progress on save.
    /// </summary>
    public GAME_STATE gameState;

    // methods
    // <summary>
    // Awake 안에서는 자신의 GameObject의 Components만 참조한다.
    // </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            // Only the first manager is kept across scene loads; a duplicate loses its whole
            // GameObject, and the return skips further setup.
            DontDestroyOnLoad(this.gameObject);
            AfterAwake();
        } else {
            DestroyImmediate(this.gameObject);
            DestroyImmediate(this);
            return;
        }
    }

    // <summary>
    // awake 후에 처리할 내용 넣기
    // </summary>
    void AfterAwake() {
        // Stops the device screen from dimming or sleeping while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// These listeners are removed on each scene change and re-added through
    /// INIT_EVENT_LISTENER_IN_MANAGER after loading.
    /// </summary>
    void InitEventListener() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_SCENE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_GAME_STATE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.FAST_SPEED, OnEvent);
    }

    // <summary>
    // 셋업.
    // </summary>
    void Start() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
        // Builds the state components before the CHANGE_SCENE posted below needs them.
        InitState();

        // USER_ROAD comes first so dbUser is loaded or defaulted before its mute and no-ads fields
        // are read, which relies on M_DataManager having registered its listeners already.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.USER_ROAD, this, null);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, M_DataManager.Instance.dbUser.isBGMMute);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, M_DataManager.Instance.dbUser.isEffectMute);

        Debug.Log("noAds status: " + M_DataManager.Instance.dbUser.isBuyNoAds);
        if (M_DataManager.Instance.dbUser.isBuyNoAds) {
            Debug.Log("hide banner");
            ADSManager.Instance.HideBanner();
        } else {
            Debug.Log("show banner");
            ADSManager.Instance.ShowBanner();
        }

        // Both branches load progress; the saved isHaveData flag only picks the scene, with 1
        // (game) when true and 0 (title) otherwise.
        if (M_DataManager.Instance.dbUser.isHaveData) {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_ROAD, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 1);
        } else {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_ROAD, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 0);
        }
    }

    public IEnumerator ShowAds() {
        // Delays the banner by four seconds; as an IEnumerator it only runs when passed to
        // StartCoroutine.
        yield return new WaitForSeconds(4f);
        ADSManager.Instance.ShowBanner();
    }

    // State 초기화
    public void InitState() {
        M_gameManager = gameObject.AddComponent<StateManager>();

        // The three state objects are components added to this GameObject, so they persist with it
        // across scenes.
        S_gameManager_Stage = gameObject.AddComponent<S.GameManager.S_GameManager_Stage>();
        S_gameManager_Title = gameObject.AddComponent<S.GameManager.S_GameManager_Title>();
        S_gameManager_Store = gameObject.AddComponent<S.GameManager.S_GameManager_Store>();

        // Title is added first, so StateManager makes it current immediately without calling its
        // Enter.
        M_gameManager.AddState(S_gameManager_Title);
        M_gameManager.AddState(S_gameManager_Stage);
        M_gameManager.AddState(S_gameManager_Store);
    }

    /// <summary>
    /// Each case unboxes param to the type its handler takes, for example an int scene number for
    /// CHANGE_SCENE. A wrong type or null throws.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            // 초기화
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            // 씬 이동
            case EnumList.EVENT_TYPE.CHANGE_SCENE:
                OnChangeScene((int)param);
                break;
            // 게임 시작
            case EnumList.EVENT_TYPE.INIT_GAME:
                OnInitGame();
                break;
            // 일시정지
            case EnumList.EVENT_TYPE.PAUSE:
                OnPause((bool)param);
                break;
            // 게임 상태 변화
            case EnumList.EVENT_TYPE.CHANGE_GAME_STATE:
                OnChangeGameState((GAME_STATE)param);
                break;
            // 2배속
            case EnumList.EVENT_TYPE.FAST_SPEED:
                OnFastSpeed((bool)param);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// isFast ends up equal to param in either branch.
    /// </summary>
    void OnFastSpeed(bool param) {
        if (param) {
            isFast = true;
        } else if (!param) {
            isFast = false;
        }
    }

    void OnInitEventListenerInManager() {
        InitEventListener();
    }

    public void OnInitGame() {
        gameState = GAME_STATE.READY;
    }

    void OnPause(bool tmp) {
        isPause = tmp;
    }

    void OnChangeGameState(GAME_STATE param) {
        gameState = param;
    }

    // 특정 씬으로 전환
    public void OnChangeScene(int sceneNum) {
        // Clears every other listener first, so objects from the outgoing scene stop receiving
        // events before the switch.
        M_EventManager.Instance.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        switch (sceneNum) {
            // title
            case 0:
                // On the first call with 0, Title is already current, so ChangeState exits Title
                // and then enters it again.
                OnChangeState(S_gameManager_Title);
                break;
            // GameScene
            case 1:
                OnChangeState(S_gameManager_Stage);
                break;
            // Store
            case 2:
                OnChangeState(S_gameManager_Store);
                break;
            // Any other number leaves the state unchanged but still reaches SceneLoading.
            default: break;
        }
        StartCoroutine(SceneLoading(sceneNum));
    }

    public void OnChangeState(State state) {
        M_gameManager.ChangeState(state);
    }

    // 씬이동
    public IEnumerator SceneLoading(int sceneNum) {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneNum);
        while (!async.isDone) {
            // Yields once per frame until the load finishes, so nothing below runs against a
            // half-loaded scene.
            yield return null;
        }
        // Posted only after loading, so both persistent managers and the new scene's objects can
        // re-register before the init events below.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, this, null);

        // Scene 1 gets INIT_GAME, which sets READY, then INIT_CANNON; scene 0 gets
        // INIT_GAME_TITLE; other scenes only re-register.
        if (sceneNum == 1) {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_GAME, this, null);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_CANNON, this, null);
        } else if (sceneNum == 0) {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_GAME_TITLE, this, null);
        }
    }
}
