/*
 * Drives one pooled enemy bug. Each fixed step it moves its transform straight toward a current
 * destination: the O_Hill position, a flower's position while aggro, or a detour point around a
 * wall box. It also wobbles its rotation toward that point and runs the tutorial and detour
 * checks. Most hits lower count, which is both health and size through SetScale; reaching zero
 * posts kill events once and hides the parent through DeadBug. Pause, fast-speed, movement and
 * game-over states arrive through M_EventManager events, and Init must be called on reuse to reset
 * flags and re-register those listeners.
 */
using UnityEngine;
using System.Collections;
using static ZennoVia.EnumList;
using ZennoVia;
using DG.Tweening;

public class O_Enemy : MonoBehaviour, ZennoVia.IEventListener
{
	public float speed;

	/// <summary>
	/// Kept so the aggro line and finished wall detours can return to the flower instead of the
	/// hill.
	/// </summary>
	private Vector3 aggroLinPosition;		//어그로 긁힐때 저장할 대상의 좌표, Aggro Scrapped Save how Coordinates of a target

	/// <summary>
	/// Current movement target despite its name: the hill, a flower or a detour point; FixedUpdate
	/// moves toward it.
	/// </summary>
	private Vector3 playerPos;
	/// <summary>
	/// Hill position found once in Awake; the default target for SetDestination and detour returns.
	/// </summary>
	private Vector3 finalDestinationPos;
	private bool isTriggerPossible = true;

	/// <summary>
	/// Movement gate: cleared by pause, game over, stuns and poison ticks, and set again by
	/// SetDestination, unpausing and completed shakes.
	/// </summary>
	private bool isSetDestination;
	private bool isPause;
	private bool isCombining;
	private bool isStayLazer;
	public bool isBoss;
	/// <summary>
	/// Doubles as health and as the size input for SetScale.
	/// </summary>
	public int count;
	private int combineCount;
	private SpriteRenderer blockImage;
	private int colorVar;
	public bool isPoisonState;
	public bool isAggroState;
	private GameObject beforeCollisionObject;

	private Vector3 upPos;

	private Animator animator;
	private Coroutine poisonCoroutine;

	/// <summary>
	/// tmpTimer counts time since the last poison tick, timer holds the wait left when paused, and
	/// poisonDelay is the tick interval taken from the flower level.
	/// </summary>
	private float tmpTimer;
	private float timer;
	private float poisonDelay;

	private bool isFast;

	private bool isDOPlayInPause;

	private SpriteRenderer poisonSprite;
	/// <summary>
	/// Shown only after AggroHit; its endpoints are updated in FixedUpdate.
	/// </summary>
	public LineRenderer AggroLine;

	/// <summary>
	/// Current spin direction for the rotation wobble in FixedUpdate.
	/// </summary>
	private bool isRightTurn;
	private float afterTurnAngle;

	/// <summary>
	/// Detour state: isShouldSetDes arms the check, isShouldWidth picks the x axis (else y), and
	/// isShouldMax says whether the bug must pass above or below shouldValue before heading back.
	/// </summary>
	private bool isShouldSetDes;
	private bool isShouldWidth;
	private bool isShouldMax;
	private float shouldValue;

	private bool isTutorial;
	private bool isTutorialExecute;
	/// <summary>
	/// Tutorial trigger mode: 1 fires when the bug rises above 20% of screen height, 2 when it
	/// drops below 80%, any other value never fires.
	/// </summary>
	public int isTutorialTop;

	/// <summary>
	/// Collider tags compared in the trigger handlers.
	/// </summary>
	private readonly string BulletFastString = "BulletFast";
	private readonly string BulletBackString = "BulletBack";
	private readonly string BulletSplashString = "BulletSplash";
	private readonly string PlayerString = "Player";
	private readonly string WidthLineString = "WidthLine";
	private readonly string HeightLineString = "HeightLine";
	private readonly string BombString = "Bomb";
	private readonly string FlowerHitBoxString = "FlowerHitBox";

	private Transform trans;

	private Vector3 pausBack;		// 폭파되서 뒤로 밀려난 포지션		
	private bool isPauseBack;		//뒤로 밀려났는지 확인		Confirm been back pushed

	/// <summary>
	/// Guards every death path so rewards and KILL_BUG are posted only once per life; Init clears
	/// it.
	/// </summary>
	private bool isDie;

	public int Count
	{
		get { return count; }
		set { count = value; }
	}


	public int CombineCount
	{
		get { return combineCount ; }
		set { combineCount = value; }
	}

	/// <summary>
	/// Caches components before Init runs: the parent holds the Animator, child 0 the poison sprite
	/// and child 1 the aggro line, so the prefab must keep that layout.
	/// </summary>
	void Awake()
	{
		trans = this.transform;
		blockImage = GetComponent<SpriteRenderer>();
		finalDestinationPos = GameObject.Find("O_Hill").transform.position;
		animator = transform.parent.gameObject.GetComponent<Animator>();
		AggroLine = transform.GetChild(1).gameObject.GetComponent<LineRenderer>();
		poisonSprite = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();

		if(M_GameManager.Instance.isTutorial)
			isTutorial = true;		

		upPos = finalDestinationPos - transform.position;

		poisonSprite.enabled = false;
		AggroLine.enabled = false;

		if (M_GameManager.Instance.isFast)
			isFast = true;
		else if (!M_GameManager.Instance.isFast)
			isFast = false;

		// Mirrors the game's pause state; OnPause(false) also sets isSetDestination, so in an
		// unpaused game movement starts at once.
		if (M_GameManager.Instance.isPause)
			OnPause(true);
		else if (!M_GameManager.Instance.isPause)
			OnPause(false);
	}
	/// <summary>
	/// Prepares a pooled bug for another life. Flags are reset first and the manager's tutorial,
	/// fast and pause states are applied last so they win over the resets.
	/// </summary>
	public void Init()
	{
		// Death paths remove the listeners, so each life registers them again here.
		InitEventListener();
		upPos = finalDestinationPos - transform.position;

		poisonSprite.enabled = false;
		AggroLine.enabled = false;

		isDie = false;
		isSetDestination = false;
		isPause = false;
		isCombining = false;
		isStayLazer = false;
		isPoisonState = false;
		isAggroState = false;
		isTriggerPossible = true;

		tmpTimer = 0.0f;
		timer = 0.0f;
		poisonDelay = 0.0f;

		isFast = false;

		isDOPlayInPause = false;

		isRightTurn = false;

		isShouldSetDes = false;
		isShouldWidth = false;
		isShouldMax = false;
		shouldValue = 0.0f;

		isTutorial = false;
		isTutorialExecute = false;
		isTutorialTop = 0;

		isPauseBack = false;


		if(M_GameManager.Instance.isTutorial)
			isTutorial = true;	

		if (M_GameManager.Instance.isFast)
			isFast = true;
		else if (!M_GameManager.Instance.isFast)
			isFast = false;

		if (M_GameManager.Instance.isPause)
			OnPause(true);
		else if (!M_GameManager.Instance.isPause)
			OnPause(false);
	}

	void FixedUpdate()
	{
		// Moves speed units per second toward playerPos, or FAST_SPEED times that in fast mode. On
		// the destination the difference normalizes to zero, so the bug stays put.
		if (isSetDestination && !isPause && !isFast)
		{
			trans.position -= (trans.position - playerPos).normalized * Time.fixedDeltaTime * speed;
		}
		else if (isSetDestination && !isPause && isFast)
		{
			trans.position -= (trans.position - playerPos).normalized * speed * SettingVar.FAST_SPEED * Time.fixedDeltaTime;
		}

		// Rotation wobble: turn 1.5 degrees, then compare the angle between up and the vector from
		// the target to the bug. If the turn shrank it, reverse. E.g. 90 to 91.5 keeps turning; at
		// 180 a turn gives 178.5 and flips, so up rocks by one step around the direction toward
		// the target.
		upPos = playerPos - trans.position;

		float beforeTurnAngle = Vector3.Angle(trans.up, -upPos);

		if (isRightTurn) 
		{
			trans.Rotate(new Vector3(0, 0, -1) * 1.5f);
		}
		else
		{
			trans.Rotate(new Vector3(0, 0, 1) * 1.5f);
		}

		upPos = playerPos - trans.position;

		float afterTurnAngle = Vector3.Angle(trans.up, -upPos);

		if (beforeTurnAngle > afterTurnAngle)
		{
			isRightTurn = !isRightTurn;
		}

		// Counts time since the last poison tick and stops once it passes poisonDelay; OnPause
		// reads it to compute the remaining wait.
		if (tmpTimer <= poisonDelay)
		{
			tmpTimer += Time.deltaTime;
		}


		// Redraws the aggro line from the bug to the stored flower position as the bug moves.
		if (isAggroState)
		{
            AggroLine.SetPosition(0, trans.position);
            AggroLine.SetPosition(1, aggroLinPosition);
		}


		// isTutorialExecute makes each bug post NEXT_TUTORIAL at most once per life.
		if(isTutorial)
		{
			if(!isTutorialExecute)
			{
				if(Camera.main.WorldToScreenPoint(trans.position).y > (Screen.height * 0.2f) && isTutorialTop==1)
				{
					M_EventManager.Instance.PostNotification(EVENT_TYPE.NEXT_TUTORIAL, this, null);
					isTutorialExecute = true;
				}
			}

			if(!isTutorialExecute)
			{
				if(Camera.main.WorldToScreenPoint(trans.position).y < (Screen.height * 0.8f) && isTutorialTop==2)
				{
					M_EventManager.Instance.PostNotification(EVENT_TYPE.NEXT_TUTORIAL, this, null);
					isTutorialExecute = true;
				}
			}
		}


		// Ends a wall detour once the bug passes shouldValue on the chosen axis and side, then
		// heads back to the aggro point or the hill. E.g. isShouldWidth true, isShouldMax false
		// and shouldValue -3 resume when x <= -3.
		if(isShouldSetDes)
		{
			if(isShouldWidth)
			{
				if(isShouldMax)
				{
					if(trans.position.x >= shouldValue)
					{
						if (isAggroState)
						    SetDestination(aggroLinPosition);
						else
						    SetDestination(finalDestinationPos);
						isShouldSetDes = false;					
					}
				}
				else
				{
					if(trans.position.x <= shouldValue)
					{
						if (isAggroState)
						    SetDestination(aggroLinPosition);
						else
						    SetDestination(finalDestinationPos);
						isShouldSetDes = false;					
					}
				}
			}
			else
			{
				if(isShouldMax)
				{
					if(trans.position.y >= shouldValue)
					{
						if (isAggroState)
						    SetDestination(aggroLinPosition);
						else
						    SetDestination(finalDestinationPos);
						isShouldSetDes = false;					
					}
				}
				else
				{
					if(trans.position.y <= shouldValue)
					{
						if (isAggroState)
						    SetDestination(aggroLinPosition);
						else
						    SetDestination(finalDestinationPos);
						isShouldSetDes = false;					
					}
				}
			}
		}
	}


    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.SET_IS_DESTINATION, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.FAST_SPEED, OnEvent);
    }

	
	/// <summary>
	/// Each death path calls this just before DeadBug, so a hidden bug gets no further events.
	/// </summary>
	public void RemoveEventListener()
    {
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.SET_IS_DESTINATION, OnEvent);
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.FAST_SPEED, OnEvent);
    }

	/// <summary>
	/// Three of the events carry a bool param; a null or non-bool param there throws on the cast.
	/// </summary>
	public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		    case EVENT_TYPE.SET_IS_DESTINATION:
		        OnIsSetDestination((bool)param);
		        break;
		    case EVENT_TYPE.PAUSE:
		        OnPause((bool)param);
		        break;
		    case EVENT_TYPE.GAME_OVER:
		        OnGameOver();
		        break;
		    case EVENT_TYPE.FAST_SPEED:
		        OnFastSpeed((bool)param);
		        break;
		    default:
		        break;
		}
	}


	void OnFastSpeed(bool param)
	{
		if(param)
		{
			isFast = true;
		}
		else if(!param)
		{
			isFast = false;
		}
	}


	//활성화 되면 움직임 
	public void OnIsSetDestination(bool param)
	{
		isSetDestination = param;
	}


	/// <summary>
	/// Pausing saves the wait left until the next poison tick in timer. E.g. poisonDelay 2 and
	/// tmpTimer 0.5 give 1.5, which Poison waits before its next tick on resume.
	/// </summary>
	void OnPause(bool param)
	{
		if (param)
		{

			poisonSprite.transform.DOPause();

			timer = poisonDelay - tmpTimer;


			// The reference is kept, not cleared, so the unpause branch knows to start a fresh
			// Poison run.
			if (poisonCoroutine != null)
			{
				StopCoroutine(poisonCoroutine);
			}

			isSetDestination = false;

			isPause = true;

			transform.DOPause();

			animator.SetBool("IsPause", true);
		}
		else if (!param)
		{
			// A non-null reference means poison was active at pause time; DeadBug clears it so
			// dead bugs are not restarted.
			if (poisonCoroutine != null)
			{
				poisonCoroutine = StartCoroutine(Poison());
			}

			// Unpausing turns movement on regardless of its state before the pause.
			isSetDestination = true;

			isPause = false;

			// Transform tweens resume only while isDOPlayInPause is set; AggroHit clears it.
			if (isDOPlayInPause)
			{
				transform.DOPlay();
			}

			animator.SetBool("IsPause", false);
		}
	}


	void OnGameOver()
	{
		// Only stops movement; listeners and other state stay as they are.
		isSetDestination = false;
	}



	// 도착지 설정 코드
	public void SetDestination(Vector3 destination)
	{
		// Also restarts movement, so a call during a stun resumes motion before the shake ends.
		playerPos = destination;
		isSetDestination = true;
	}

	public void SetDestination()
	{
		playerPos = finalDestinationPos;
		isSetDestination = true;
	}
	// 도착지 설정 코드



	void OnTriggerExit2D(Collider2D col)
	{
		// Leaving a wall line ends any detour early and resumes the aggro point or hill target.
		if (col.gameObject.CompareTag(WidthLineString) || col.gameObject.CompareTag(HeightLineString))
		{
			if (isAggroState)
				SetDestination(aggroLinPosition);
			else
				SetDestination(finalDestinationPos);
			isShouldSetDes = false;
		}
	}

	/// <summary>
	/// Sets isTriggerPossible back to true one second after the coroutine starts (Init also resets
	/// it). Wall detours are taken only while the flag is true.
	/// </summary>
	public IEnumerator IsTriggerPossibleToTrue()
	{
		yield return new WaitForSeconds(1.0f);
		isTriggerPossible = true;
	}


    void OnTriggerEnter2D(Collider2D col)
    {	
		// A Bomb contact costs one count and stuns; at zero it rewards water and asks for two or
		// three blood splashes, since the int Random.Range excludes 4.
		if (col.gameObject.CompareTag(BombString))
		{
			M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0));

			count -= 1;
			SetScale();
			Damage(this.gameObject, 0.5f);


			if (count <= 0 && !isDie)
			{
				isDie = true;

                M_SoundManager.Instance.bugKill.Play();

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.KILL_BUG, this, this.gameObject);

				BloodStruct bloodStruct = new BloodStruct(CANNON_KIND.SPLASH, col.transform.up, new Vector3(transform.position.x, transform.position.y, 0), Random.Range(2,4));
				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BLOOD, this, bloodStruct);

				RemoveEventListener();

				DeadBug();
			}

		}
		else if (col.gameObject.CompareTag(PlayerString))
		{
			// Reaching the player kills the bug outright whatever count is left, with no water
			// reward, and reports the hit through the gauge events.
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x , transform.position.y , 0));
			M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.SHAKE_CAMERA, this, null);
			M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CHANGE_MOTHER_GAUGE, this, false);
			M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.HIT_MOTHER_ACTIVE_GAUGE, this, false);

			if (!isDie)
			{
				isDie = true;

				gameObject.transform.DOPause();
				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.KILL_BUG, this, this.gameObject);

				RemoveEventListener();

				DeadBug();
			}
		}
		else if(col.gameObject.CompareTag(BulletFastString))
		{
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x , transform.position.y , 0));
			count -= 1;
			SetScale();
			Damage(this.gameObject, 0.5f);


			if (count <= 0 && !isDie)
			{
				isDie = true;

                M_SoundManager.Instance.bugKill.Play();

				gameObject.transform.DOPause();

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.KILL_BUG, this, this.gameObject);

				BloodStruct bloodStruct = new BloodStruct(CANNON_KIND.FAST, col.transform.up, new Vector3(transform.position.x , transform.position.y , 0), Random.Range(0,2));
				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BLOOD, this, bloodStruct);

				RemoveEventListener();

				DeadBug();
			}

			// The bullet is used up on contact: its listeners removed, moved to (0,15,0) and
			// deactivated.
			col.GetComponent<O_Bullet>().RemoveEventListener();
			col.gameObject.transform.position = new Vector3(0, 15, 0);
			col.gameObject.SetActive(false);
		}
		else if(col.gameObject.CompareTag(BulletBackString))
		{
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x , transform.position.y , 0));

			count -= 1;
			SetScale();
			// Knockback force is the bullet's 2D up direction times CANNON_BACK_LEVEL for its
			// level times 70. This branch has no Damage call, so movement continues while pushed.
			pausBack = new Vector2(col.transform.up.normalized.x, col.transform.up.normalized.y) * SettingVar.CANNON_BACK_LEVEL[col.GetComponent<O_Bullet>().lv] * 70.0f;
			gameObject.GetComponent<Rigidbody2D>().AddForce(pausBack);
			col.GetComponent<O_Bullet>().RemoveEventListener();
			col.gameObject.transform.position = new Vector3(0, 15, 0);
			col.gameObject.SetActive(false);

			if (count <= 0 && !isDie)
			{
				isDie = true;

                M_SoundManager.Instance.bugKill.Play();

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.KILL_BUG, this, this.gameObject);

				BloodStruct bloodStruct = new BloodStruct(CANNON_KIND.BACK, col.transform.up, new Vector3(transform.position.x, transform.position.y, 0), Random.Range(0,2));
				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BLOOD, this, bloodStruct);

				RemoveEventListener();

				DeadBug();
			}
		}
		else if (col.gameObject.CompareTag(BulletSplashString))
		{
			// Splash bullets change no count here; they post BOMB with the bullet level and this
			// position.
			BombLevel bombLevel = new BombLevel(col.GetComponent<O_Bullet>().lv, this.transform.position);
            M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.BOMB, this, bombLevel);
			col.GetComponent<O_Bullet>().RemoveEventListener();
			col.gameObject.transform.position = new Vector3(0, 15, 0);
			col.gameObject.SetActive(false);

		}
		else if (col.gameObject.CompareTag(FlowerHitBoxString))
		{
            // Touching a flower hitbox only tells that flower it was hit.
            col.transform.parent.gameObject.GetComponent<O_Flower>().HitFlower();
		}

		// Detour around a WidthLine box toward the nearer x edge plus a 1 unit margin, keeping y.
		// E.g. bounds -2..4 with x 0 give xMax 4 and xMin 2, so the bug heads to x -3 and resumes
		// once x <= -3.
		if (col.gameObject.CompareTag(WidthLineString) && isTriggerPossible)
		{
			isShouldSetDes = true;

			float xMax = Mathf.Abs(transform.position.x - col.gameObject.GetComponent<BoxCollider2D>().bounds.max.x);
			float xMin = Mathf.Abs(transform.position.x - col.gameObject.GetComponent<BoxCollider2D>().bounds.min.x);

			if (xMax > xMin)
			{
				SetDestination(new Vector3(col.gameObject.GetComponent<BoxCollider2D>().bounds.min.x - 1.0f, transform.position.y , 0));
				isShouldWidth = true;
				isShouldMax = false;
				shouldValue = col.gameObject.GetComponent<BoxCollider2D>().bounds.min.x - 1.0f;
			}
			else
			{
				SetDestination(new Vector3(col.gameObject.GetComponent<BoxCollider2D>().bounds.max.x + 1.0f, transform.position.y , 0));
				isShouldWidth = true;
				isShouldMax = true;
				shouldValue = col.gameObject.GetComponent<BoxCollider2D>().bounds.max.x + 1.0f;
			}
		}

		// The same detour for HeightLine on the y axis: the nearer edge is chosen and x is kept.
		if (col.gameObject.CompareTag(HeightLineString) && isTriggerPossible)
		{
			isShouldSetDes = true;

			float yMax = Mathf.Abs(transform.position.y - col.gameObject.GetComponent<BoxCollider2D>().bounds.max.y);
			float yMin = Mathf.Abs(transform.position.y - col.gameObject.GetComponent<BoxCollider2D>().bounds.min.y);

			if (yMax > yMin)
			{
				SetDestination(new Vector3(transform.position.x , col.gameObject.GetComponent<BoxCollider2D>().bounds.min.y - 1.0f, 0));
				isShouldWidth = false;
				isShouldMax = false;
				shouldValue = col.gameObject.GetComponent<BoxCollider2D>().bounds.min.y - 1.0f;
			}
			else
			{
				SetDestination(new Vector3(transform.position.x, col.gameObject.GetComponent<BoxCollider2D>().bounds.max.y + 1.0f, 0));
				isShouldWidth = false;
				isShouldMax = true;
				shouldValue = col.gameObject.GetComponent<BoxCollider2D>().bounds.max.y + 1.0f;
			}
		}
	}

	/// <summary>
	/// The first hit only starts poison ticks, with the interval taken from the flower's level;
	/// hits while already poisoned cost one count each and stun.
	/// </summary>
	public void PoisonHit(GameObject col)
	{
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, null);
		M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x , transform.position.y , 0));
		if (!isPoisonState)
		{
			poisonDelay = SettingVar.CANNON_POISON_LEVEL[col.GetComponent<O_Flower>().lv];
			poisonCoroutine = StartCoroutine(Poison());

			isPoisonState = true;
			tmpTimer = 0;
		}
		else
		{
			count -= 1;
			SetScale();
            Damage(this.gameObject, 0.5f);

			if (count <= 0 && !isDie)
			{
				isDie = true;

                M_SoundManager.Instance.bugKill.Play();

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.KILL_BUG, this, this.gameObject);

				BloodStruct bloodStruct = new BloodStruct(CANNON_KIND.POISON, transform.position - col.transform.position, new Vector3(transform.position.x , transform.position.y , 0), Random.Range(0,2));
				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BLOOD, this, bloodStruct);

				RemoveEventListener();

				DeadBug();
			}
		}
	}

	/// <summary>
	/// Always costs one count and stuns; the blood burst is posted up front, so the death branch
	/// adds none.
	/// </summary>
	public void AggroAttack(GameObject col)
	{
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, null);
		M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x , transform.position.y , 0));

		BloodStruct bloodStruct = new BloodStruct(CANNON_KIND.AGGRO, transform.position - col.transform.position, new Vector3(transform.position.x , transform.position.y , 0), Random.Range(0,2));
		M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BLOOD, this, bloodStruct);
		Damage(this.gameObject, 0.5f);


		count -= 1;
		SetScale();

		if (count <= 0 && !isDie)
		{
			isDie = true;

            M_SoundManager.Instance.bugKill.Play();

			M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);

			M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.KILL_BUG, this, this.gameObject);

			RemoveEventListener();

			DeadBug();
		}
	}

	/// <summary>
	/// Points the bug at the flower and keeps it as the return point for detours. There is no count
	/// loss, and the SetDestination after Damage restarts movement at once, so only the shake
	/// remains.
	/// </summary>
	public void AggroHit(GameObject col)
	{
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, null);
		AggroLine.enabled = true;
		isDOPlayInPause = false;
		transform.DOPause();

		isAggroState = true;

		M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD,this, new Vector3(transform.position.x , transform.position.y , 0));

		BloodStruct bloodStruct = new BloodStruct(CANNON_KIND.AGGRO, transform.position - col.transform.position, new Vector3(transform.position.x , transform.position.y , 0), Random.Range(0,2));
		M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BLOOD, this, bloodStruct);
		Damage(this.gameObject, 0.5f);

		aggroLinPosition = col.transform.position;
		SetDestination(col.transform.position);
	}

	/// <summary>
	/// Stops movement and shakes the bug; movement resumes only when the shake completes. A stun
	/// longer than 1.1 seconds uses a weaker shake (0.01 instead of 0.05). Every caller passes
	/// 0.5.
	/// </summary>
	void Damage(GameObject tmp, float stunTime)
	{
        M_SoundManager.Instance.bugHit.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, null);
		isSetDestination = false;

		tmp.transform.DOPause();

		if (stunTime > 1.1f)
		{
			tmp.transform.DOShakePosition(stunTime, 0.01f, 10, 90, false, true).OnComplete(() => { isSetDestination = true; });
			return;
		}
		else
		{
			tmp.transform.DOShakePosition(stunTime, 0.05f, 10, 90, false, true).OnComplete(() => { isSetDestination = true; });
			return;
		}
	}

	/// <summary>
	/// First waits timer, the wait left at pause time, then ticks until stopped: one count, a 0.2
	/// second stun shake, tmpTimer reset, then poisonDelay seconds.
	/// </summary>
	public IEnumerator Poison()
	{
		yield return new WaitForSeconds(timer);

		poisonSprite.enabled = true;
		// SetUpdate(true) runs the pulse on unscaled time. OnPause pauses it separately through
		// DOPause on the sprite's transform; a restart replaces the paused pulse, and DeadBug
		// kills it.
		poisonSprite.transform.DOKill();
		poisonSprite.transform.DOScale(0.7f, 1.3f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);

		while (true)
		{
			M_SoundManager.Instance.bugHit.Play();

			M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(this.transform.position.x, this.transform.position.y, 0));
			count -= 1;
			SetScale();
			if (count <= 0 && !isDie)
			{
				isDie = true;

                M_SoundManager.Instance.bugKill.Play();

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);

				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.KILL_BUG, this, this.gameObject);

				BloodStruct bloodStruct = new BloodStruct(CANNON_KIND.POISON, new Vector3(0, 0, 0), new Vector3(this.transform.position.x, this.transform.position.y, 0), Random.Range(2,4));
				M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.CREATE_BLOOD, this, bloodStruct);

				RemoveEventListener();

				DeadBug();
			}
			// Each tick stops movement until the short shake completes.
			isSetDestination = false;

			this.gameObject.transform.DOPause();

			this.gameObject.transform.DOShakePosition(0.2f, 0.05f, 10, 90, false, true).OnComplete(() => { isSetDestination = true; });

			// Resets the elapsed time that OnPause uses to compute timer.
			tmpTimer = 0;

			yield return new WaitForSeconds(poisonDelay);
		}
	}

	/// <summary>
	/// The poison coroutine is stopped and cleared, and its pulse killed, before the parent is hidden, so a later
	/// OnPause(false) will not restart it. The object stays pooled and must be set up again through
	/// Init.
	/// </summary>
	private void DeadBug()
    {
		if(poisonCoroutine!= null)
			StopCoroutine(poisonCoroutine);
		poisonSprite.transform.DOKill();


        poisonCoroutine = null;

        // Resets the offset under the parent so the next life starts at the parent's origin.
        gameObject.transform.localPosition = Vector3.zero;

		this.gameObject.transform.parent.gameObject.SetActive(false);
	}


	/// <summary>
	/// Sets health only; SetScale must be called separately to match size.
	/// </summary>
	public void SetCount(int tmpCount)
	{
		count = tmpCount;
	}

	/// <summary>
	/// Size is FIRST_BUG_SCALE plus 0.1 per count, capped at +2.0 from count 20. E.g. count 5 gives
	/// FIRST_BUG_SCALE + 0.5; z scale is set to 0.
	/// </summary>
	public void SetScale()
	{
		if (count < 20)
			transform.localScale = new Vector3(SettingVar.FIRST_BUG_SCALE + (0.1f * count), SettingVar.FIRST_BUG_SCALE + (0.1f * count), 0);
		else
			transform.localScale = new Vector3(SettingVar.FIRST_BUG_SCALE + 2.0f , SettingVar.FIRST_BUG_SCALE + 2.0f, 0);
	}
	/// <summary>
	/// Units per second used by FixedUpdate before the fast multiplier.
	/// </summary>
	public void SetSpeed(float tmp)
	{
		speed = tmp;
	}



}
