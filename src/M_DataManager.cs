/*
 * Keeps the player's progress (DBData) and settings (DBUser) in memory and mirrors them to two
 * BinaryFormatter files under Application.persistentDataPath: playerData.dat and playerUser.dat.
 * Nothing runs on its own. Each load, save and flag change arrives as an M_EventManager
 * notification, and OnEvent routes it to a handler. Each DBUser setter changes one field and then
 * rewrites the whole user file. Listeners are registered in Start and again whenever
 * INIT_EVENT_LISTENER_IN_MANAGER is posted, which M_GameManager does after each scene load once it
 * has cleared every other listener.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using ZennoVia;
using UnityEngine;

public class M_DataManager : MonoBehaviour, IEventListener {
    /// <summary>
    /// The first instance to wake becomes the singleton; the setter ignores assignments, so
    /// Instance can only change through Awake.
    /// </summary>
    private static M_DataManager instance = null;
    public static M_DataManager Instance {
        get { return instance; }
        set { }
    }

    /// <summary>
    /// Replaced wholesale by OnUserRoad, either with the deserialized object or with a fresh
    /// DBUser.
    /// </summary>
    public DBUser dbUser = new DBUser();
    /// <summary>
    /// Replaced by OnDataRoad when a non-empty save exists; otherwise its fields are reset in
    /// place.
    /// </summary>
    public DBData dbData = new DBData();

    void Awake() {
        if (instance == null) {
            instance = this;
            AfterAwake();
        } else {
            // A duplicate removes only this component, not its GameObject, so the first instance
            // keeps serving Instance.
            DestroyImmediate(this);
        }
    }

    void AfterAwake() {
    }

    /// <summary>
    /// These registrations are wiped by M_GameManager.OnChangeScene, and
    /// OnInitEventListenerInManager restores them after the new scene loads.
    /// </summary>
    void InitEventListener() {
        // Sound 설정값 업데이트
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_HAVE_DATA, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DATA_SAVE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DATA_ROAD, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.USER_ROAD, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.USER_SAVE, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_BEST_SCORE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_SEEN_ADS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER, OnEvent);
    }

    /// <summary>
    /// Each case unboxes param to the exact type its handler expects, such as bool for mute flags,
    /// DBData for DATA_SAVE and int for best score or flower index. A mismatched or null param
    /// throws. Events with no case are ignored.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;

            case EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE:
                OnUpdateIsBGMMute((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE:
                OnUpdateIsEffectMute((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_FIRST:
                OnUpdateIsFirst((bool)param);
                break;

            case EnumList.EVENT_TYPE.DATA_SAVE:
                OnDataSave((DBData)param);
                break;
            case EnumList.EVENT_TYPE.DATA_ROAD:
                OnDataRoad();
                break;

            case EnumList.EVENT_TYPE.USER_SAVE:
                OnUserSave();
                break;
            case EnumList.EVENT_TYPE.USER_ROAD:
                OnUserRoad();
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_HAVE_DATA:
                OnUpdateIsHaveData((bool)param);
                break;

            case EnumList.EVENT_TYPE.UPDATE_BEST_SCORE:
                OnUpdateBestScore((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_SEEN_ADS:
                OnUpdateSeenAds((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_BUY_NO_ADS:
                OnUpdateIsBuyNoAds((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER:
                OnUpdateIsCompleteFlower((int)param);
                break;
        }
    }

    void Start() {
        // This event is registered apart from InitEventListener because OnChangeScene keeps only
        // its listeners, and posting it is how the other registrations come back.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
    }

    /*
     * Data
    */
    // 저장
    public void OnDataSave(DBData param) {
        // File.Create truncates or creates playerData.dat before anything is written, so the
        // previous save is gone as soon as this runs.
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/playerData.dat");

        // While the game state is OVER, param is still written to disk but the in-memory dbData
        // keeps its previous object.
        if (M_GameManager.Instance.gameState != GAME_STATE.OVER) {
            dbData = param;
        }

        // The argument, not dbData, is serialized, so the file always reflects what the caller
        // sent.
        bf.Serialize(file, param);
        file.Close();
    }

    // 불러오기
    public void OnDataRoad() {
        BinaryFormatter bf = new BinaryFormatter();
        if (File.Exists(Application.persistentDataPath + "/playerData.dat")) {
            using FileStream file = File.Open(Application.persistentDataPath + "/playerData.dat", FileMode.Open);
            // A zero-length file counts the same as a missing one and leads to the defaults below
            // rather than a Deserialize call.
            if (file != null && file.Length > 0) {
                dbData = (DBData)bf.Deserialize(file);
            } else {
                // These defaults reset the existing dbData object in place, matching the initial
                // values DBData itself declares apart from the upgrade costs.
                dbData.water = SettingVar.FIRST_WATER;
                dbData.wave = 1;
                dbData.motherHp = SettingVar.FIRST_MOTHER_HP;

                dbData.flowerCreateCount = new int[6];
                for (int i = 0; i < dbData.flowerCreateCount.Length; i++) {
                    dbData.flowerCreateCount[i] = 0;
                }

                dbData.flowerUpgradeWater = new int[6];
                for (int i = 0; i < dbData.flowerUpgradeWater.Length; i++) {
                    // Costs come from SettingVar.FIRST_CREATE_FLOWER_WATER, which must hold at
                    // least six entries or this loop throws.
                    dbData.flowerUpgradeWater[i] = SettingVar.FIRST_CREATE_FLOWER_WATER[i];
                }

                dbData.flowerList = new System.Collections.Generic.List<flowerInfo>();

                // This clears the flag in memory only; the user file is not rewritten here.
                dbUser.isHaveData = false;

                if (file != null) {
                    // The stream must be closed before OnDataSave calls File.Create on the same
                    // path, which would otherwise fail on the still-open file.
                    file.Close();
                }
                // Writes the reset defaults back, so the next load finds a non-empty file.
                OnDataSave(dbData);
            }
            if (file != null) {
                file.Close();
            }
        } else {
            // With no save file, the same defaults are applied and then written, so a later load
            // takes the deserialize path.
            dbData.water = SettingVar.FIRST_WATER;
            dbData.wave = 1;
            dbData.motherHp = SettingVar.FIRST_MOTHER_HP;

            dbData.flowerCreateCount = new int[6];
            for (int i = 0; i < dbData.flowerCreateCount.Length; i++) {
                dbData.flowerCreateCount[i] = 0;
            }

            dbData.flowerUpgradeWater = new int[6];
            for (int i = 0; i < dbData.flowerUpgradeWater.Length; i++) {
                dbData.flowerUpgradeWater[i] = SettingVar.FIRST_CREATE_FLOWER_WATER[i];
            }

            dbData.flowerList = new System.Collections.Generic.List<flowerInfo>();

            dbUser.isHaveData = false;

            OnDataSave(dbData);
        }
    }

    // 초기화
    void OnInitEventListenerInManager() {
        InitEventListener();
    }

    // IsBGMMute 업데이트
    void OnUpdateIsBGMMute(bool isMute) {
        // The first MuteControl argument selects the channel; this BGM handler passes true and the
        // effect handler passes false.
        M_SoundManager.Instance.MuteControl(true, isMute);
        this.dbUser.isBGMMute = isMute;
        this.OnUserSave();
    }

    void OnUpdateSeenAds(bool param) {
        this.dbUser.isSeenAds = param;
        this.OnUserSave();
    }

    // IsEffectMute 업데이트
    void OnUpdateIsEffectMute(bool isMute) {
        // Same pattern as the BGM handler but for sound effects: apply the mute, store it, then
        // persist the user file.
        M_SoundManager.Instance.MuteControl(false, isMute);
        this.dbUser.isEffectMute = isMute;
        this.OnUserSave();
    }

    // IsHaveData 업데이트
    void OnUpdateIsHaveData(bool tmp) {
        this.dbUser.isHaveData = tmp;
        this.OnUserSave();
    }

    void OnUpdateIsFirst(bool isFirst) {
        this.dbUser.isFirst = isFirst;
        this.OnUserSave();
    }

    void OnUpdateBestScore(int param) {
        this.dbUser.bestScore = param;
        this.OnUserSave();
    }

    void OnUpdateIsBuyNoAds(bool param) {
        this.dbUser.isBuyNoAds = param;
        this.OnUserSave();
    }

    /// <summary>
    /// Index 0 to 5 maps to purple, blue, green, yellow, pink, white. Only the first completion of
    /// a kind sets its flag, reports the achievement check and saves; repeats and other values do
    /// nothing.
    /// </summary>
    void OnUpdateIsCompleteFlower(int param) {
        switch (param) {
            case 0:
                if (!this.dbUser.isCompletePurpleFlower) {
                    this.dbUser.isCompletePurpleFlower = true;
                    SocialPlatformManager.Instance.CheckFlowerAchivement(param);
                    this.OnUserSave();
                }
                break;
            case 1:
                if (!this.dbUser.isCompleteBlueFlower) {
                    this.dbUser.isCompleteBlueFlower = true;
                    SocialPlatformManager.Instance.CheckFlowerAchivement(param);
                    this.OnUserSave();
                }
                break;
            case 2:
                if (!this.dbUser.isCompleteGreenFlower) {
                    this.dbUser.isCompleteGreenFlower = true;
                    SocialPlatformManager.Instance.CheckFlowerAchivement(param);
                    this.OnUserSave();
                }
                break;
            case 3:
                if (!this.dbUser.isCompleteYellowFlower) {
                    this.dbUser.isCompleteYellowFlower = true;
                    SocialPlatformManager.Instance.CheckFlowerAchivement(param);
                    this.OnUserSave();
                }
                break;
            case 4:
                if (!this.dbUser.isCompletePinkFlower) {
                    this.dbUser.isCompletePinkFlower = true;
                    SocialPlatformManager.Instance.CheckFlowerAchivement(param);
                    this.OnUserSave();
                }
                break;
            case 5:
                if (!this.dbUser.isCompleteWhiteFlower) {
                    this.dbUser.isCompleteWhiteFlower = true;
                    SocialPlatformManager.Instance.CheckFlowerAchivement(param);
                    this.OnUserSave();
                }
                break;
        }
    }

    // 저장
    void OnUserSave() {
        // File.Create overwrites playerUser.dat with the whole current dbUser on every call.
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/playerUser.dat");
        bf.Serialize(file, this.dbUser);
        file.Close();
    }

    // 불러오기
    void OnUserRoad() {
        BinaryFormatter bf = new BinaryFormatter();
        if (File.Exists(Application.persistentDataPath + "/playerUser.dat")) {
            using FileStream file = File.Open(Application.persistentDataPath + "/playerUser.dat", FileMode.Open);
            // A non-empty file is deserialized; an empty one falls through to a fresh DBUser whose
            // explicit assignments repeat the class's initial values.
            if (file != null && file.Length > 0) {
                dbUser = (DBUser)bf.Deserialize(file);
            } else {
                dbUser = new DBUser();
                dbUser.isBGMMute = false;
                dbUser.isEffectMute = false;
                dbUser.isFirst = true;
                dbUser.isHaveData = false;
                dbUser.isBuyNoAds = false;
                dbUser.isCompletePurpleFlower = false;
                dbUser.isCompleteBlueFlower = false;
                dbUser.isCompleteGreenFlower = false;
                dbUser.isCompleteYellowFlower = false;
                dbUser.isCompletePinkFlower = false;
                dbUser.isCompleteWhiteFlower = false;
            }
            file.Close();
        } else {
            // With no file, the same defaults are built, and the save below creates the file.
            dbUser = new DBUser();
            dbUser.isBGMMute = false;
            dbUser.isEffectMute = false;
            dbUser.isFirst = true;
            dbUser.isHaveData = false;
            dbUser.isBuyNoAds = false;
            dbUser.isCompletePurpleFlower = false;
            dbUser.isCompleteBlueFlower = false;
            dbUser.isCompleteGreenFlower = false;
            dbUser.isCompleteYellowFlower = false;
            dbUser.isCompletePinkFlower = false;
            dbUser.isCompleteWhiteFlower = false;
        }
        // Runs on every path, so after loading, playerUser.dat exists and matches dbUser.
        OnUserSave();
    }
}
