/*
 * Spawns and paces the enemy bugs of each wave around a central hill. It also draws the
 * short-lived effects that other components request: flowers, line flowers, blood, bombs, gas and
 * particles. Events registered in InitEventListener reach OnEvent, which hands each one to its
 * matching handler. A wave start runs a spawning coroutine that drains remainBugCount in batches,
 * and each kill lowers liveBugCount until the wave is cleared and the next wave is announced. The
 * Update counter tmpTimer and the timer field let a paused or stopped spawn loop resume with only
 * the part of the interval still left. Line flowers are built in two steps that share the
 * nowActiveWhiteFlower reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;
using ZennoVia;
using DG.Tweening;
using EVENT_TYPE = ZennoVia.EnumList.EVENT_TYPE;

public class O_Creator : MonoBehaviour, IEventListener
{
    public int level = -1;
    /// <summary>
    /// Counts the scripted tutorial spawns. Values 0 and 1 each place one bug at a fixed spot and
    /// then advance. From 2 on, every tutorial bug uses the third fixed spot.
    /// </summary>
    public int tutorialNum = 0;

    SpriteRenderer backgroundSprite;
    GameObject bugParent, motherBottom;
    /// <summary>
    /// The hill. Bugs use its position as their destination, and line-flower edges use it for their
    /// side test. Its sprite is swapped by GameOver and restored by OnOneMore.
    /// </summary>
    Transform characterPos;
    public GameObject poisonGas;
    public GameObject bloodObject;
    /// <summary>
    /// Only index 0 is ever instantiated, because DecideBug returns 0.
    /// </summary>
    public GameObject[] bugPrefab = new GameObject[4];
    public GameObject[] blockPrefab = new GameObject[1];
    /// <summary>
    /// Indexed by the int value of a CANNON_KIND, so the array order must follow that enum.
    /// </summary>
    public GameObject[] flowerPrefab = new GameObject[6];
    public Sprite dieMotherFlower;
    public Sprite dieMotherFlowerBottom;
    /// <summary>
    /// Captured in Start from the hill and bottom renderers, so that OnOneMore can undo the death
    /// sprites set by GameOver.
    /// </summary>
    Sprite motherFlower = null;
    Sprite motherFlowerBottom = null;
    public GameObject particlePrefab;
    /// <summary>
    /// The line-flower joint that is waiting for its second point. It is set by the first-point and
    /// move-object events and cleared when CreateWhiteFlowerSecond finishes.
    /// </summary>
    GameObject nowActiveWhiteFlower = null;
    public GameObject bombPrefab;
    /// <summary>
    /// Seconds left in the spawn halt run by OnItemStop.
    /// </summary>
    int stopTimer;
    /// <summary>
    /// The running CreateBlock coroutine. It is kept so that pause and item-stop can halt it.
    /// </summary>
    Coroutine createBlockCoroutine = null;
    Coroutine createItemCoroutine;
    Coroutine stopCoroutine;
    int wave;
    /// <summary>
    /// Each colour array is indexed by BloodStruct.bloodKind and holds 4 sprites by default.
    /// </summary>
    public Sprite[] pinkBlood = new Sprite[4];
    public Sprite[] blueBlood = new Sprite[4];
    public Sprite[] purpleBlood = new Sprite[4];
    public Sprite[] yellowBlood = new Sprite[4];
    public Sprite[] greenBlood = new Sprite[4];
    /// <summary>
    /// One of these two sprites is picked at random for each black blood mark.
    /// </summary>
    public Sprite[] blackBlood = new Sprite[2];

    /// <summary>
    /// Pooled objects for ordinary bugs and for blood marks. Boss bugs are instantiated instead of
    /// pooled.
    /// </summary>
    public EZObjectPools.EZObjectPool bugPool;
    public EZObjectPools.EZObjectPool bloodPool;

    /// <summary>
    /// The flower kind to place next. It is set by PICK_FLOWER, by ClickPickFlower and by the first
    /// point of a line flower.
    /// </summary>
    EnumList.CANNON_KIND pickFlower;

    private GameObject motherGrid;
    /// <summary>
    /// tmpTimer is the time since the last spawn batch. timer is the delay CreateBlock waits before
    /// its first batch.
    /// </summary>
    private float tmpTimer = 0, timer = 0;
    bool isPause = false;

    /// <summary>
    /// remainBugCount counts bugs not yet spawned in this wave. liveBugCount counts bugs still to
    /// be killed before the wave clears.
    /// </summary>
    int remainBugCount = 0;
    int liveBugCount = 0;


    /// <summary>
    /// Looks up scene objects by name. If a name is absent, Find returns null and the next member
    /// access throws. The hill and bottom sprites read here are the living ones restored on a
    /// retry.
    /// </summary>
    void Start()
    {

        InitEventListener();
        characterPos = GameObject.Find("O_Hill").transform;
        bugParent = GameObject.Find("O_BugParent");
        backgroundSprite = GameObject.Find("BackgroundSprite").GetComponent<SpriteRenderer>();
        wave = 0;
        motherBottom = GameObject.Find("MotherBottom");
        motherGrid = GameObject.Find("MotherGrid");
        motherFlower = characterPos.gameObject.GetComponent<SpriteRenderer>().sprite;
        motherFlowerBottom = motherBottom.gameObject.GetComponent<SpriteRenderer>().sprite;

        Rect r = backgroundSprite.sprite.textureRect;
        r.Set(backgroundSprite.sprite.rect.x, backgroundSprite.sprite.rect.y, Screen.width, Screen.height);
    }

    void Update()
    {
        // tmpTimer stops growing once it passes BLOCK_TERM, so it stays near one interval.
        // CreateBlock resets it to 0 on each batch.
        if(tmpTimer <= SettingVar.BLOCK_TERM)
        {
            tmpTimer += Time.deltaTime;
        }
    }


    /// <summary>
    /// Every type registered here goes to the same OnEvent method, which switches on the event
    /// type.
    /// </summary>
    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.START_GAME, OnEvent);

        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.ADD_SCORE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.DESTROY_BLOCK, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.PLUS_WAVE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.BOMB, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_BLOOD, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_BALCK_BLOOD, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.PICK_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.ACTIVE_GRID, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.KILL_BUG, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_POISON_GAS, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.UPGRADE_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.MOVE_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.ONE_MORE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.LOAD_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.LOAD_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_WAVE, OnEvent);
        

    }

    /// <summary>
    /// Each case casts param to the type its handler expects. A param of another type, or null for
    /// a value type, throws at that cast.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.ADD_SCORE:
                OnAddScore();
                break;
            case EVENT_TYPE.DESTROY_BLOCK:
                {
                    OnDestroyBlock((Vector3)param);
                    break;
                }
            case EVENT_TYPE.PLUS_WAVE:
                {
                    OnPlusWave((int)param);
                    break;
                }
            case EVENT_TYPE.INIT_WAVE:
                {
                    OnInitWave();
                    break;
                }
            case EVENT_TYPE.BOMB:
                {
                    OnBomb((BombLevel)param);
                    break;
                }
            case EVENT_TYPE.CREATE_BLOOD:
                {
                    OnCreateBlood((BloodStruct)param);
                    break;
                }
            case EVENT_TYPE.CREATE_BALCK_BLOOD:
                {
                    OnCreateBlackBlood((Vector3)param);
                    break;
                }
            case EVENT_TYPE.START_GAME:
                {
                    OnStartGame();
                    break;
                }
            case EVENT_TYPE.CREATE_FLOWER:
                {
                    OnCreateFlower((Vector3)param);
                    break;
                }
            case EVENT_TYPE.LOAD_FLOWER:
                {
                    OnLoadFlower((Vector3)param);
                    break;
                }
            case EVENT_TYPE.PICK_FLOWER:
                {
                    OnPickFlower((EnumList.CANNON_KIND)param);
                    break;
                }
            case EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST:
                {
                    OnCreateWhiteFlowerFirst((Vector3)param);
                    break;
                }
            case EVENT_TYPE.CREATE_WHITE_FLOWER_SECOND:
                {
                    OnCreateWhiteFlowerSecond((Vector3)param);
                    
                    break;
                }
            case EVENT_TYPE.LOAD_WHITE_FLOWER_SECOND:
                {
                    OnLoadWhiteFlowerSecond((Vector3)param);

                    break;
                }
            case EVENT_TYPE.MOVE_WHITE_FLOWER_SECOND:
                {
                    OnMoveWhiteFlowerSecond((Vector3)param);
                    
                    break;
                }
            case EVENT_TYPE.UPGRADE_WHITE_FLOWER_SECOND:
                {
                    OnUpgradeWhiteFlowerSecond((Vector3)param);
                    
                    break;
                }
            case EVENT_TYPE.ACTIVE_GRID:
                {
                    OnActiveGrid((bool)param);
                    break;
                }
            case EVENT_TYPE.PAUSE:
                {
                    OnPause((bool)param);
                    break;
                }
            case EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT:
                {
                    OnSetMoveWhiteFlowerObject((GameObject)param);
                    break;
                }
            case EVENT_TYPE.GAME_OVER:
                {
                    OnGameOver();
                    break;
                }
            case EVENT_TYPE.KILL_BUG:
                OnKillBug();
                break;
            case EVENT_TYPE.CREATE_POISON_GAS:
                OnCreatePoisonGas((Vector3)param);
                break;
            case EVENT_TYPE.ONE_MORE:
                OnOneMore();
                break;

        }
    }
    /// <summary>
    /// A tutorial always starts at wave 1. Otherwise the wave comes from the saved data.
    /// </summary>
    void OnInitWave()
    {
        if(!M_GameManager.Instance.isTutorial)
        {
            wave = M_DataManager.Instance.dbData.wave;
        }
        else if(M_GameManager.Instance.isTutorial)
        {
            wave = 1;
        }
        
    }


    /// <summary>
    /// Restores the living hill sprites and removes every bug under bugParent so a retry starts
    /// from an empty field.
    /// </summary>
    void OnOneMore()
    {
        characterPos.gameObject.GetComponent<SpriteRenderer>().sprite = motherFlower;
        motherBottom.gameObject.GetComponent<SpriteRenderer>().sprite = motherFlowerBottom;
        // Destroy takes effect only at the end of the frame, so childCount and the child indices
        // stay stable while this loop runs.
        for (int i = 0; i < bugParent.transform.childCount; i++)
        {
            // The O_Enemy sits on the first child of each bug object, so that child is the one
            // announced and unsubscribed.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.DESTROY_BUG, this, bugParent.transform.GetChild(i).GetChild(0).gameObject);
            bugParent.transform.GetChild(i).GetChild(0).gameObject.GetComponent<O_Enemy>().RemoveEventListener();
            Destroy(bugParent.transform.GetChild(i).gameObject);
        }
        

    }

    /// <summary>
    /// Sets both counters from the wave. For example, wave 3 with a BUG_UP_IN_WAVE of 5 gives 15
    /// bugs to spawn and 15 to kill.
    /// </summary>
    void OnStartGame()
    {
        remainBugCount = wave * SettingVar.BUG_UP_IN_WAVE;
        liveBugCount = remainBugCount;


        // Any multiple of 10, including 0, takes this branch. The 4 here matches the four bugs
        // that CreateBossBlockActual spawns.
        if(wave % 10 == 0) // BOSS WAVE
        {
            liveBugCount = 4;
            remainBugCount = 4;
        }
        
        // A zero delay makes CreateBlock spawn its first batch right away. It also discards any
        // leftover value from a pause.
        timer = 0;

        createBlockCoroutine = StartCoroutine(CreateBlock());
        tmpTimer = 0;
    }

    /// <summary>
    /// Runs once per KILL_BUG. When the live count reaches zero, the wave is finished.
    /// </summary>
    void OnKillBug()
    {
        liveBugCount--;

        // No wave clear is announced after game over, even if the last bug dies.
        if(liveBugCount <= 0 && M_GameManager.Instance.gameState != GAME_STATE.OVER)
        {
            // PLUS_WAVE is posted before the clear and the state change. Because this class
            // listens to it too, OnPlusWave advances wave and posts RENEW_WAVE.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.PLUS_WAVE, this, 1);
            if (M_GameManager.Instance.isTutorial)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.TUTORIAL_CLEAR, this, null);
            }
            else
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.WAVE_CLEAR, this, null);
            }
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.READY);
        }
    }

    /// <summary>
    /// Stores the kind that OnCreateFlower uses as its prefab index.
    /// </summary>
    void OnPickFlower(EnumList.CANNON_KIND param)
    {
        pickFlower = param;
    }

    void OnGameOver()
    {
        StartCoroutine(GameOver());

    }

    /// <summary>
    /// The hill turns to its dead sprites only after GAME_OVER_STOP_DELAY seconds.
    /// </summary>
    public IEnumerator GameOver()
    {
        yield return new WaitForSeconds(SettingVar.GAME_OVER_STOP_DELAY);
        characterPos.gameObject.GetComponent<SpriteRenderer>().sprite = dieMotherFlower;
        motherBottom.gameObject.GetComponent<SpriteRenderer>().sprite = dieMotherFlowerBottom;
    }

    /// <summary>
    /// Adds param to wave and tells listeners the new value. With 1, as OnKillBug sends, wave 4
    /// becomes 5.
    /// </summary>
    void OnPlusWave(int param)
    {
        wave += param;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WAVE, this, wave);
    }

    void OnActiveGrid(bool param)
    {
    }

    void OnCreateFlower(Vector3 param)
    {
        // The flower lands randomly below the tapped point. With a FLOWER_RANDOM_MOVE_RANGE of 0.1
        // at (1, 1), x falls in 0.9–1.1 and y in 0.8–0.9.
        GameObject flowerPref = Instantiate(flowerPrefab[(int)pickFlower], new Vector3(Random.Range(param.x - SettingVar.FLOWER_RANDOM_MOVE_RANGE, param.x + SettingVar.FLOWER_RANDOM_MOVE_RANGE), Random.Range(param.y - (SettingVar.FLOWER_RANDOM_MOVE_RANGE * 2), param.y - (SettingVar.FLOWER_RANDOM_MOVE_RANGE * 1)), param.z), Quaternion.identity);
        flowerPref.transform.parent = this.transform;

        // SetUpdate(true) runs the grow tween on unscaled time, so it completes even while
        // Time.timeScale is 0.
        flowerPref.transform.DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f).SetUpdate(true);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_FLOWER_GRID, this, flowerPref);
        // The water cost is looked up by the same kind index that chose the prefab.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SPEND_WATER_CREATE_FLOWER, this, (int)pickFlower);
    }

    /// <summary>
    /// Rebuilds a saved flower in the same way, but spends no water and uses a scaled-time tween.
    /// </summary>
    void OnLoadFlower(Vector3 param)
    {
        GameObject flowerPref = Instantiate(flowerPrefab[(int)pickFlower], new Vector3(Random.Range(param.x - SettingVar.FLOWER_RANDOM_MOVE_RANGE, param.x + SettingVar.FLOWER_RANDOM_MOVE_RANGE), Random.Range(param.y - (SettingVar.FLOWER_RANDOM_MOVE_RANGE * 2), param.y - (SettingVar.FLOWER_RANDOM_MOVE_RANGE * 1)), param.z), Quaternion.identity);
        flowerPref.transform.parent = this.transform;
        flowerPref.transform.DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_FLOWER_GRID, this, flowerPref);
    }

    /// <summary>
    /// The gas cloud doubles in size and fades out over one second, then destroys itself.
    /// </summary>
    void OnCreatePoisonGas(Vector3 param)
    {
        GameObject tmpPref = Instantiate(poisonGas, param, Quaternion.identity);
        tmpPref.transform.DOScale(2.0f, 1.0f);
        tmpPref.GetComponent<SpriteRenderer>().DOFade(0.0f, 1.0f).OnComplete(() =>
        {
            Destroy(tmpPref);
        });
    }

    /// <summary>
    /// The true branch pauses and the false branch resumes spawning.
    /// </summary>
    void OnPause(bool param)
    {
        if (param == true) // Pause
        {
            // Stores the remaining interval. With a BLOCK_TERM of 3 and tmpTimer at 1.2, the
            // resumed loop first waits 1.8 seconds.
            timer = SettingVar.BLOCK_TERM - tmpTimer;

            if (createBlockCoroutine != null)
                StopCoroutine(createBlockCoroutine);

            isPause = true;

        } else // resume
        {
            // The resume starts a fresh CreateBlock, which waits for timer and then continues with
            // the current remainBugCount.
            if (createBlockCoroutine != null)
                createBlockCoroutine = StartCoroutine(CreateBlock());


            isPause = false;
        }
    }

    /// <summary>
    /// Places the first end of a line flower. Its line starts at zero length and its colliders stay
    /// off until the second point arrives.
    /// </summary>
    void OnCreateWhiteFlowerFirst(Vector3 param)
    {
        // Overwrites pickFlower with LINE, so later ordinary flowers also use LINE until another
        // kind is picked.
        pickFlower = EnumList.CANNON_KIND.LINE;
        GameObject tmpFlowerJoint = Instantiate(flowerPrefab[(int)pickFlower], param, Quaternion.identity);

        GameObject tmpFirstFlower = tmpFlowerJoint.transform.GetChild(0).gameObject;

        tmpFirstFlower.transform.DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f).SetUpdate(true);

        nowActiveWhiteFlower = tmpFlowerJoint;
        // Both line ends start on the first point. CreateWhiteFlowerSecond later moves end 1.
        nowActiveWhiteFlower.GetComponent<LineRenderer>().SetPosition(0, new Vector3(param.x, param.y, 0));
        nowActiveWhiteFlower.GetComponent<LineRenderer>().SetPosition(1, new Vector3(param.x, param.y, 0));

        nowActiveWhiteFlower.GetComponent<BoxCollider2D>().enabled = false;
        nowActiveWhiteFlower.GetComponent<EdgeCollider2D>().enabled = false;
        tmpFlowerJoint.transform.parent = this.transform;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_FLOWER_GRID, this, tmpFlowerJoint);

    }

    /// <summary>
    /// Selects an existing joint so that a following move event re-runs the second-point setup on
    /// it.
    /// </summary>
    void OnSetMoveWhiteFlowerObject(GameObject param)
    {
        nowActiveWhiteFlower = param;
    }

    void OnCreateWhiteFlowerSecond(Vector3 param)
    {
        CreateWhiteFlowerSecond(param);

        // Placing a line flower always passes the LINE kind index, as ordinary flowers pass theirs.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SPEND_WATER_CREATE_FLOWER, this, (int)EnumList.CANNON_KIND.LINE);
    }

    /// <summary>
    /// Finishes the active joint by placing its second flower and stretching the line. It then
    /// sizes the colliders along the longer axis. Afterwards it clears nowActiveWhiteFlower, so
    /// each call needs a joint set by a first-point or move-object event.
    /// </summary>
    void CreateWhiteFlowerSecond(Vector3 param)
    {
        nowActiveWhiteFlower.transform.GetChild(1).position = new Vector3(param.x, param.y, 0);
        nowActiveWhiteFlower.transform.GetChild(1).gameObject.transform.DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f).SetUpdate(true);
        nowActiveWhiteFlower.GetComponent<LineRenderer>().SetPosition(1, new Vector3(param.x, param.y, 0));

        Transform fPos_1 = nowActiveWhiteFlower.transform.GetChild(0);
        Transform fPos_2 = nowActiveWhiteFlower.transform.GetChild(1);

        Vector2 f_1_Pos = fPos_1.position;
        Vector2 f_2_Pos = fPos_2.position;



        // These are offsets of the second flower from the first. The colliders live on the joint,
        // which sits at the first flower.
        float tmpX = f_2_Pos.x - f_1_Pos.x;
        float tmpY = f_2_Pos.y - f_1_Pos.y;
        float tmpX_ABS = Mathf.Abs(tmpX);
        float tmpY_ABS = Mathf.Abs(tmpY);

        BoxCollider2D fBoxCollider = nowActiveWhiteFlower.GetComponent<BoxCollider2D>();
        fBoxCollider.enabled = true;

        EdgeCollider2D fEdgeCollider = nowActiveWhiteFlower.GetComponent<EdgeCollider2D>();
        fEdgeCollider.enabled = true;

        // A diagonal counts as horizontal only when the x span is strictly larger. Equal spans
        // take the vertical branch.
        if (tmpX_ABS > tmpY_ABS)
        {
            // For flowers at (0, 0) and (3, 1), the box is 3 wide and FIRST_COLLIDER_X tall. Its
            // offset is (1.5, 0), which centres it between the flowers.
            fBoxCollider.size = new Vector2(tmpX_ABS, SettingVar.FIRST_COLLIDER_X);
            fBoxCollider.offset = new Vector2(tmpX * 0.5f, 0);

            // COLLIDER OFFSET
            if (characterPos.transform.position.y < fBoxCollider.transform.position.y)
            {
                fEdgeCollider.offset = new Vector2(tmpX * 0.5f, SettingVar.FIRST_COLLIDER_X * 0.4f);
            }
            else
            {
                fEdgeCollider.offset = new Vector2(tmpX * 0.5f, -SettingVar.FIRST_COLLIDER_X * 0.4f);
            }


            // Both flowers are turned sideways, with opposite signs chosen by which one is on the
            // left.
            if (f_1_Pos.x > f_2_Pos.x)
            {
                fPos_1.DORotate(new Vector3(0, 0, -90), 0, RotateMode.Fast).SetUpdate(true);
                fPos_2.DORotate(new Vector3(0, 0, 90), 0, RotateMode.Fast).SetUpdate(true);
            }
            else
            {
                fPos_1.DORotate(new Vector3(0, 0, 90), 0, RotateMode.Fast).SetUpdate(true);
                fPos_2.DORotate(new Vector3(0, 0, -90), 0, RotateMode.Fast).SetUpdate(true);
            }

            // The tag tells other code which axis the line runs along.
            nowActiveWhiteFlower.tag = "WidthLine";
            Vector2[] tmpPoints = new Vector2[2];
            // The edge runs 0.15 past each end of the box. In the (3, 1) example, x goes from
            // -1.65 to 1.65 around the 1.5 offset.
            tmpPoints[0] = new Vector2(-fBoxCollider.size.x * 0.5f - 0.15f, fEdgeCollider.offset.y);
            tmpPoints[1] = new Vector2(fBoxCollider.size.x * 0.5f + 0.15f, fEdgeCollider.offset.y);
            fEdgeCollider.points = tmpPoints;

        }
        else
        {
            // Mirrors the horizontal case with the axes swapped. The edge is pushed to the side of
            // the joint away from the hill.
            fBoxCollider.size = new Vector2(SettingVar.FIRST_COLLIDER_X, tmpY_ABS);
            fBoxCollider.offset = new Vector2(0, tmpY * 0.5f);


            if (characterPos.transform.position.x < fBoxCollider.transform.position.x)
            {
                fEdgeCollider.offset = new Vector2(SettingVar.FIRST_COLLIDER_X * 0.4f, tmpY * 0.5f);
            }
            else
            {
                fEdgeCollider.offset = new Vector2(-SettingVar.FIRST_COLLIDER_X * 0.4f, tmpY * 0.5f);
            }

            // Only one flower is flipped by 180 degrees: the lower one.
            if (f_1_Pos.y < f_2_Pos.y)
            {
                fPos_1.DORotate(new Vector3(0, 0, 180), 0, RotateMode.Fast).SetUpdate(true);
            }
            else
            {
                fPos_2.DORotate(new Vector3(0, 0, 180), 0, RotateMode.Fast).SetUpdate(true);
            }

            nowActiveWhiteFlower.tag = "HeightLine";
            Vector2[] tmpPoints = new Vector2[2];
            tmpPoints[0] = new Vector2(fEdgeCollider.offset.x, -fBoxCollider.size.y * 0.5f - 0.15f);
            tmpPoints[1] = new Vector2(fEdgeCollider.offset.x, fBoxCollider.size.y * 0.5f + 0.15f);
            fEdgeCollider.points = tmpPoints;
        }

        // Ends the two-step build, so a stray second-point event needs a new first point or
        // move-object event.
        nowActiveWhiteFlower = null;

    }

    /// <summary>
    /// Rebuilds a saved line flower without spending water.
    /// </summary>
    void OnLoadWhiteFlowerSecond(Vector3 param)
    {
        CreateWhiteFlowerSecond(param);
    }

    void OnMoveWhiteFlowerSecond(Vector3 param)
    {
        CreateWhiteFlowerSecond(param);
    }

    /// <summary>
    /// Re-applies the second point, then asks for the level text to be updated.
    /// </summary>
    void OnUpgradeWhiteFlowerSecond(Vector3 param)
    {
        CreateWhiteFlowerSecond(param);

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_WHITE_FLOWER_LV_TEXT, this, false);

    }

    /// <summary>
    /// Draws a fading black mark from the blood pool.
    /// </summary>
    void OnCreateBlackBlood(Vector3 position)
    {
        GameObject tmpPrefab;
        bloodPool.TryGetNextObject(position, Quaternion.identity, out tmpPrefab);
        // With every blood in use, none is drawn.
        if (tmpPrefab == null)
            return;
        // Instantly resets scale and alpha, because a reused pool object may still be shrunk or
        // faded from an earlier mark.
        tmpPrefab.transform.DOScale(0, 0);
        tmpPrefab.transform.GetComponent<SpriteRenderer>().DOFade(1, 0);

        tmpPrefab.GetComponent<SpriteRenderer>().sprite = blackBlood[Random.Range(0, 2)];
        // The mark points away from the hill, along the line from the hill to the mark.
        tmpPrefab.transform.up = tmpPrefab.transform.position - characterPos.transform.position;

        tmpPrefab.transform.DOScale(0.8f, 0.1f);
        tmpPrefab.GetComponent<SpriteRenderer>().DOFade(0, 3.0f).OnComplete(() =>
        {
            tmpPrefab.SetActive(false);
        });
    }

    public IEnumerator OnItemStop()
    {
        // Stops spawning and holds bugs for 8 one-second ticks, then lets them move toward their
        // destination again and spawns the rest of the wave, as a resume after a pause does.
        stopTimer = 8;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_IS_DESTINATION, this, false);
        StopCoroutine(createBlockCoroutine);
        while (stopTimer > 0)
        {
            yield return new WaitForSeconds(1);
            stopTimer--;
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_IS_DESTINATION, this, true);
        timer = SettingVar.BLOCK_TERM - tmpTimer;
        createBlockCoroutine = StartCoroutine(CreateBlock());

    }


   

    /// <summary>
    /// Each ADD_SCORE advances wave by one and posts RENEW_WAVE, just as PLUS_WAVE does with 1.
    /// </summary>
    void OnAddScore()
    {
        wave++;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WAVE, this, wave);
    }

    /// <summary>
    /// The particle is scaled to 1 over two seconds, then destroyed.
    /// </summary>
    void OnDestroyBlock(Vector3 param)
    {
        GameObject tmpParticle = Instantiate(particlePrefab, param, Quaternion.identity);
        tmpParticle.transform.DOScale(1.0f, 2.0f).OnComplete(
                () =>
                {
                    Destroy(tmpParticle);
                }
            );
    }

    /// <summary>
    /// Shows a splash sized by the bomb level. It is a 0.1 s grow, then a 1.8 s tween to the same
    /// scale that holds it, then a 0.5 s fade and destroy: about 2.4 s in all.
    /// </summary>
    void OnBomb(BombLevel bombPos)
    {
        GameObject tmpBomb = Instantiate(bombPrefab, bombPos.position, Quaternion.identity);

        tmpBomb.transform.DORotate(new Vector3(0, 0, Random.Range(0f, 180f)), 0, RotateMode.Fast);
        tmpBomb.transform.DOScale(SettingVar.CANNON_SPLASH_LEVEL[bombPos.lv], 0.1f)
            .OnComplete(() =>
            {
                tmpBomb.transform.DOScale(SettingVar.CANNON_SPLASH_LEVEL[bombPos.lv], 1.8f)
                .OnComplete(() =>
                {
                    tmpBomb.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() =>
                    {
                        Destroy(tmpBomb);
                    });
                });
            });
    }

    /// <summary>
    /// Draws a coloured blood mark from the pool and sets its sprite by cannon kind and blood
    /// variant.
    /// </summary>
    void OnCreateBlood(BloodStruct param)
    {
        GameObject tmpPrefab;
        bloodPool.TryGetNextObject(param.position, Quaternion.identity, out tmpPrefab);
        if (tmpPrefab == null)
            return;
        tmpPrefab.transform.DOScale(0, 0);
        tmpPrefab.transform.GetComponent<SpriteRenderer>().DOFade(1, 0);

        // The sprite is set only for the five kinds listed. For any other kind, the pooled object
        // keeps its current sprite.
        if (param.bloodType == EnumList.CANNON_KIND.DEFAULT)
        {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = purpleBlood[param.bloodKind];
        }
        else if (param.bloodType == EnumList.CANNON_KIND.BACK)
        {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = blueBlood[param.bloodKind];
        }
        else if (param.bloodType == EnumList.CANNON_KIND.POISON)
        {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = greenBlood[param.bloodKind];
        }
        else if (param.bloodType == EnumList.CANNON_KIND.SPLASH)
        {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = yellowBlood[param.bloodKind];
        }
        else if (param.bloodType == EnumList.CANNON_KIND.AGGRO)
        {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = pinkBlood[param.bloodKind];
        }
        // The direction arrives with the event, unlike black blood, which is aimed here.
        tmpPrefab.transform.up = param.upPos;

        tmpPrefab.transform.DOScale(1.0f, 0.2f);
        tmpPrefab.GetComponent<SpriteRenderer>().DOFade(0, 5.0f).OnComplete(() =>
        {
            tmpPrefab.SetActive(false);
        });
    }

    /// <summary>
    /// Waits for timer and then spawns one batch every BLOCK_TERM until remainBugCount reaches 0.
    /// </summary>
    public IEnumerator CreateBlock()
    {
        yield return new WaitForSeconds(timer);
        // The boss or normal branch is chosen once, from the wave when the coroutine starts.
        if(wave % 10 == 0)
        {
            while(remainBugCount > 0)
            {
                tmpTimer = 0;
                CreateBossBlockActual();

                yield return new WaitForSeconds(SettingVar.BLOCK_TERM);

            }
        }
        else
        {
            while (remainBugCount > 0)
            {
                tmpTimer = 0;
                CreateBlockActual();

                yield return new WaitForSeconds(SettingVar.BLOCK_TERM);

            }
        }
       
    }

    // BOSS WAVE
    void CreateBossBlockActual()
    {
        // Wave 10 bosses get 8 hit points. Later boss waves use the wave number, so wave 20 gives
        // 20.
        if(wave == 10)
        {
            // One boss comes in from each edge (left, right, bottom, top), somewhere in the middle
            // 60% of that edge.
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(0, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), 8, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), 8, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), 0)), 8, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), Screen.height)), 8, 1.2f);
        }
        else
        {
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(0, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), wave, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), wave, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), 0)), wave, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), Screen.height)), wave, 1.2f);
        }

        // All four bosses come in one call, so the boss loop runs a single time.
        remainBugCount = 0;
    }


    /// <summary>
    /// Instantiates a bug under bugParent and aims it at the hill. It then sets its hit points and
    /// scale, and its speed from the wave.
    /// </summary>
    void InitBossBug(Vector2 createPos, int tmpHp, float tmpSpeed)
    {
        GameObject prefab = Instantiate(bugPrefab[DecideBug()], createPos, Quaternion.identity, bugParent.transform);
        O_Enemy control = prefab.GetComponentInChildren<O_Enemy>();
        control.Init();
        control.SetDestination(characterPos.transform.position);
        
        control.SetCount(tmpHp);
        control.speed = tmpSpeed;
        control.transform.up = motherGrid.transform.position - control.transform.position;
        control.SetScale();

        // After wave 20, speed grows by 0.01 per wave, so wave 30 gives 1.3.
        if(wave > 20)
        {
            control.SetSpeed(1.2f + (0.01f * (wave - 20)));
        }
        else
        {
            control.SetSpeed(1.2f);
        }
        
    }


    /// <summary>
    /// Takes one batch of BUG_COME_ONCE from remainBugCount and clamps the last batch. With 7 left
    /// and 3 per batch, the batches are 3, 3 and then 1, since 1 - 3 = -2 restores 1 and zeroes the
    /// counter.
    /// </summary>
    void CreateBlockActual()
    {
        remainBugCount -= SettingVar.BUG_COME_ONCE;
        int tmpCount;
        if (remainBugCount<0)
        {
            remainBugCount += SettingVar.BUG_COME_ONCE;
            tmpCount = remainBugCount;
            remainBugCount = 0;
            
        }
        else
        {
            tmpCount = SettingVar.BUG_COME_ONCE;
        }
        
        for (int i=0; i<tmpCount; i++)
        {
            // Chooses an edge for the bug: 0 top, 1 right, 2 bottom, 3 left. Screen y of 0 is the
            // bottom.
            int tmpRandom = Random.Range(0, 4);

            Vector2 tmpScreenPos = new Vector2(0, 0);
            Vector2 tmpMovePos = new Vector2(0, 0);
            switch (tmpRandom)
            {
                case 0:
                    // Top spawns start Screen.width * 0.15625 pixels below the top edge instead of
                    // at it.
                    tmpScreenPos = new Vector2(Random.Range(0f, Screen.width), Screen.height - Screen.width * 0.15625f);
                    tmpMovePos = Camera.main.ScreenToWorldPoint(tmpScreenPos);

                    break;
                case 1:
                    tmpScreenPos = new Vector2(Screen.width, Random.Range(0f, Screen.height));
                    tmpMovePos = Camera.main.ScreenToWorldPoint(tmpScreenPos);

                    break;
                case 2:
                    tmpScreenPos = new Vector2(Random.Range(0f, Screen.width), 0);
                    tmpMovePos = Camera.main.ScreenToWorldPoint(tmpScreenPos);

                    break;
                case 3:
                    tmpScreenPos = new Vector2(0, Random.Range(0f, Screen.height));
                    tmpMovePos = Camera.main.ScreenToWorldPoint(tmpScreenPos);

                    break;

            }

            // Tutorial bugs ignore the random edge and use fixed spots. The second argument is
            // stored as isTutorialTop on the bug.
            if (tutorialNum == 0 && M_GameManager.Instance.isTutorial == true)
            {
                tmpScreenPos = new Vector2((Screen.height * 0.3f), 0);
                tmpMovePos = Camera.main.ScreenToWorldPoint(tmpScreenPos);
                tutorialNum++;
                InitBug(tmpMovePos, 1);
            }
            else if (tutorialNum == 1 && M_GameManager.Instance.isTutorial == true)
            {
                tmpScreenPos = new Vector2(Screen.width * 0.8f, Screen.height - Screen.width * 0.15625f);
                tmpMovePos = Camera.main.ScreenToWorldPoint(tmpScreenPos);
                tutorialNum++;
                InitBug(tmpMovePos, 2);
            }
            else if(tutorialNum == 2 && M_GameManager.Instance.isTutorial == true)
            {
                tmpScreenPos = new Vector2((Screen.width * 0.83f), Screen.height - Screen.width * 0.15625f);
                tmpMovePos = Camera.main.ScreenToWorldPoint(tmpScreenPos);
                InitBug(tmpMovePos, 0);
                
            }
            else
            {
                InitBug(tmpMovePos, 0);
            }

            
        }
    }
   
    int DecideBug()
    {         
        return 0;
    }

    /// <summary>
    /// Picks a block prefab by weighted chance and only sets its destination.
    /// </summary>
    void InitBlock(Vector2 createPos, int count)
    {
        GameObject prefab = Instantiate(blockPrefab[DecideBlock()], createPos, Quaternion.identity);
        O_Enemy control = prefab.GetComponentInChildren<O_Enemy>();
        control.SetDestination(characterPos.transform.position);
    }

    /// <summary>
    /// Takes a pooled bug and re-initialises it. It sets hit points and speed from the wave and
    /// points it at the grid.
    /// </summary>
    void InitBug(Vector2 createPos, int isTutorial)
    {
        GameObject tmpBugObject;
        bugPool.TryGetNextObject(createPos, Quaternion.identity, out tmpBugObject);
        O_Enemy tmpBugComponent = tmpBugObject.GetComponentInChildren<O_Enemy>();
        tmpBugComponent.Init();

        // Monster Status & State
        tmpBugComponent.SetDestination(characterPos.transform.position);

        // The int Random.Range excludes its upper bound. Wave 3 gives Range(1, 2), which is always
        // 1, and wave 12 gives Range(1, 4), which is 1 to 3.
        tmpBugComponent.SetCount(Random.Range(1, (2 + (wave / 5))));
        tmpBugComponent.transform.up = motherGrid.transform.position - tmpBugComponent.transform.position;

        tmpBugComponent.isTutorialTop = isTutorial;

        tmpBugComponent.SetScale();

        // After wave 20, speed rises by 0.01 per wave, so wave 30 gives 0.85.
        if (wave > 20)
        {
            tmpBugComponent.SetSpeed(0.75f + (0.01f * (wave - 20)));
        }
        else
        {
            tmpBugComponent.SetSpeed(0.75f);
        }
    }

    /// <summary>
    /// Makes a weighted pick over ENEMY_KIND_PROB. With weights 50, 30 and 20, a roll of 65 passes
    /// 50 and falls under 80, giving index 1. A total of 0 returns 0.
    /// </summary>
    int DecideBlock()
    {
        int tmpTotalProb = 0;
        for (int i = 0; i< SettingVar.ENEMY_KIND_COUNT; i++)
        {
            tmpTotalProb += SettingVar.ENEMY_KIND_PROB[i];
        }

        int tmpRandom = Random.Range(0, tmpTotalProb);

        int tmpCumulProb = 0;
        for (int i = 0; i < SettingVar.ENEMY_KIND_COUNT; i++)
        {
            tmpCumulProb += SettingVar.ENEMY_KIND_PROB[i];

            if(tmpRandom < tmpCumulProb)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Sets the kind for the next flower from a UI index, cast straight to CANNON_KIND.
    /// </summary>
    public void ClickPickFlower(int flower)
    {
        pickFlower = (EnumList.CANNON_KIND)flower;
    }



}
