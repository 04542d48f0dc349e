/*
 * Runs one placed flower. Awake sets its kind from the tag, Start subscribes to game events and
 * starts the Attack coroutine for every kind but LINE, and the trigger callbacks keep bugList
 * holding the enemies in range. Attack repeatedly picks the nearest target and, by kind, fires a
 * pooled bullet, poisons the bug, or pulls it into inAggroBugList, which AggroAttack then damages
 * on a fixed delay. Pause events stop these coroutines and store the time left in the current
 * interval, so they resume without a full wait. HitFlower, HealFlower, UpgradeFlower and the
 * Damage and Die methods handle hp, level and looks, and losing the last hp releases held bugs and
 * posts destruction events.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZennoVia;
using static ZennoVia.EnumList;
using DG.Tweening;
using Gamelogic.Grids2;

public class O_Flower : MonoBehaviour, IEventListener
{
	// Bullet 종류들.
	public GameObject bulletFastPrefab;
	public GameObject bulletBackPrefab;
	public GameObject bulletPoisonPrefab;
	public GameObject bulletSplashPrefab;
	public GameObject bulletStunPrefab;
	public GameObject bulletAggroPrefab;

	// Soldier 공격 스킬들.
	private GameObject lazerBullet;
	private GameObject nowBullet;

	// bug 리스트들.
	private List<GameObject> bugList = new List<GameObject>();
	/// <summary>
	/// aggroBugList is rebuilt on every Attack pass and holds only in-range bugs not yet aggroed;
	/// inAggroBugList holds the bugs this flower has pulled, which AggroAttack keeps damaging until
	/// KILL_BUG, DESTROY_BUG or WAVE_CLEAR removes them.
	/// </summary>
	private List<GameObject> aggroBugList = new List<GameObject>();
	private List<GameObject> inAggroBugList = new List<GameObject>();

	// 코루틴들.
	private Coroutine shotBallCoroutine;
	private Coroutine aggroAttackCoroutine;

	// 프리팹 체크 변수들.
	private bool isAggroNow;

	// 공격속도 변수들.
	private float ballTerm;
	private float lazerTerm;

	// 꽃 오브젝트.
	private GameObject cannonObject;

	// 꽃 2,3단 여부.
	private int flowerLever;

	// 공격 가능 여부 체크.
	private bool isAttackPossible = true;

	// 공격회수 잃을때 레이저 켜지기 타이머.
	private float tmpTimer;
	/// <summary>
	/// tmpTimer counts up from the last shot and stops once past SEED_TERM; on pause, timer gets
	/// SEED_TERM minus it, so the first wait in a resumed Attack covers only the rest of the
	/// interval. With a SEED_TERM of 1 s and 0.3 s since the last shot, the resumed Attack waits
	/// 0.7 s. Both start at 0, so the first Attack does not wait.
	/// </summary>
	private float timer;

	private float tmpTimer2;
	/// <summary>
	/// Same roles for the AggroAttack delay; tmpTimer2 is reset at each aggro damage pass.
	/// </summary>
	private float timer2;

	private Coroutine attackCoroutine;
	private bool isPause;
	/// <summary>
	/// Set when HitFlower is called during a pause; OnPause applies a single hit on resume, so
	/// several hits during one pause collapse into one.
	/// </summary>
	private bool inPauseDamage = false;
	/// <summary>
	/// Number of in-range bugs already in aggro state, compared against the per-level cap
	/// CANNON_AGGRO_LEVEL[lv].
	/// </summary>
	private int nowAggroCount;

	public GridPoint2 flowerGrid;
	public bool isWidth;
	public int flowerRange;

	public bool isDestroy = false;
	/// <summary>
	/// Cleared by HitFlower and set again 0.6 s later by PossibleHit; hits in that window are
	/// dropped.
	/// </summary>
	private bool isPossibleHit = true;

	public GridPoint2 grid;
	public List<GridPoint2> whiteFlowerGrid = new List<GridPoint2>();
	public List<GridPoint2> whiteFlowerEndGrid = new List<GridPoint2>();

	public int hp = SettingVar.FIRST_FLOWER_HP;
	/// <summary>
	/// lv indexes CANNON_FAST_LEVEL and CANNON_AGGRO_LEVEL, so it must stay within those arrays as
	/// UpgradeFlower raises it.
	/// </summary>
	public int lv;
	public CANNON_KIND kind;

	private SpriteRenderer cannonSprite;
	private SpriteRenderer bottomSprite;

	/// <summary>
	/// Scene-wide pools found by name in Start; only BACK, FAST and SPLASH flowers draw from them.
	/// </summary>
	private EZObjectPools.EZObjectPool bulletBack;
	private EZObjectPools.EZObjectPool bulletFast;
	private EZObjectPools.EZObjectPool bulletSplash;

	/// <summary>
	/// The GameObject tag decides kind and the prefab kept in nowBullet; a tag outside these six
	/// leaves kind unchanged, and an inactive object is skipped.
	/// </summary>
	void Awake ()
	{
		if( this.gameObject.activeSelf )
		{
			if( this.gameObject.CompareTag( "CannonFast" ) )
			{
				this.nowBullet = this.bulletFastPrefab;
				this.kind = CANNON_KIND.FAST;
			}

			else if( this.gameObject.CompareTag( "CannonBack" ) )
			{
				this.nowBullet = this.bulletBackPrefab;
				this.kind = CANNON_KIND.BACK;
			}

			else if( this.gameObject.CompareTag( "CannonPoison" ) )
			{
				this.nowBullet = this.bulletPoisonPrefab;
				this.kind = CANNON_KIND.POISON;
			}

			else if( this.gameObject.CompareTag( "CannonSplash" ) )
			{
				this.nowBullet = this.bulletSplashPrefab;
				this.kind = CANNON_KIND.SPLASH;
			}

			else if( this.gameObject.CompareTag( "CannonAggro" ) )
			{
				this.nowBullet = this.bulletAggroPrefab;
				this.kind = CANNON_KIND.AGGRO;
			}

			else if( this.gameObject.CompareTag( "CannonLine" ) )
			{
				// LINE gets no bullet prefab, and Start starts no Attack coroutine for it.
				this.kind = CANNON_KIND.LINE;
			}
		}
	}

	void Start ()
	{
		// 이벤트 등록.
		this.InitEventListener();

		// 꽃 오브젝트 참조.
		this.cannonObject = this.transform.GetChild( 0 ).gameObject;

		// cannonObject, the first child, is the head that Attack rotates and squashes. For LINE
		// attackCoroutine stays null, and every StopCoroutine on it is guarded by kind.
		if( this.kind != CANNON_KIND.LINE )
		{
			// 공격 코루틴 시작.
			this.attackCoroutine = this.StartCoroutine( this.Attack() );
		}

		// 게임이 멈춰있다면 코루틴을 종료한다.
		if( M_GameManager.Instance.isPause && this.kind != CANNON_KIND.LINE )
		{
			// A flower placed while the game is paused stops its attack at once; the PAUSE event
			// with false starts a fresh Attack.
			this.StopCoroutine( attackCoroutine );
		}

		this.cannonSprite = this.cannonObject.GetComponent<SpriteRenderer>();
		this.bottomSprite = this.gameObject.GetComponent<SpriteRenderer>();

		// GameObject.Find returns only active objects, so pools with these exact names must be
		// active in the scene when Start runs.
		this.bulletBack = GameObject.Find( "O_BulletBack" ).GetComponent<EZObjectPools.EZObjectPool>();
		this.bulletFast = GameObject.Find( "O_BulletFast" ).GetComponent<EZObjectPools.EZObjectPool>();
		this.bulletSplash = GameObject.Find( "O_BulletSplash" ).GetComponent<EZObjectPools.EZObjectPool>();
	}

	/// <summary>
	/// Each timer grows only until it just passes its limit, so it measures time since the last
	/// shot or aggro pass, capped near the interval.
	/// </summary>
	void Update ()
	{
		// 어글 선공격 딜레이.
		if( this.tmpTimer2 <= SettingVar.AGGRO_ATTACK_DELAY )
		{
			this.tmpTimer2 += Time.deltaTime;
		}

		// 새로운 버그 공격딜레이.
		if( this.tmpTimer <= SettingVar.SEED_TERM )
		{
			this.tmpTimer += Time.deltaTime;
		}
	}

	private void InitEventListener ()
	{
		// 게임 레벨 시작.
		M_EventManager.Instance.AddListener( EVENT_TYPE.START_GAME, this.OnEvent );
		// 게임 시작 시 초기화.
		M_EventManager.Instance.AddListener( EVENT_TYPE.INIT_GAME, this.OnEvent );

		M_EventManager.Instance.AddListener( EVENT_TYPE.KILL_BUG, this.OnEvent );

		M_EventManager.Instance.AddListener( EVENT_TYPE.PAUSE, this.OnEvent );
		M_EventManager.Instance.AddListener( EVENT_TYPE.DESTROY_BUG, this.OnEvent );

		M_EventManager.Instance.AddListener( EVENT_TYPE.WAVE_CLEAR, this.OnEvent );
	}

	public void RemoveEventListener ()
	{
		// 게임 레벨 시작.
		M_EventManager.Instance.RemoveListener( EVENT_TYPE.START_GAME, this.OnEvent );
		// 게임 시작 시 초기화.
		M_EventManager.Instance.RemoveListener( EVENT_TYPE.INIT_GAME, this.OnEvent );

		M_EventManager.Instance.RemoveListener( EVENT_TYPE.KILL_BUG, this.OnEvent );

		M_EventManager.Instance.RemoveListener( EVENT_TYPE.PAUSE, this.OnEvent );
		M_EventManager.Instance.RemoveListener( EVENT_TYPE.DESTROY_BUG, this.OnEvent );

		M_EventManager.Instance.RemoveListener( EVENT_TYPE.WAVE_CLEAR, this.OnEvent );
	}

	/// <summary>
	/// START_GAME and INIT_GAME share one handler; the casts expect a GameObject for KILL_BUG and
	/// DESTROY_BUG and a bool for PAUSE.
	/// </summary>
	public void OnEvent ( EVENT_TYPE eventType, Component sender, object param = null )
	{
		switch( eventType )
		{
			case EVENT_TYPE.START_GAME:
				this.OnStartGame();
				break;
			case EVENT_TYPE.INIT_GAME:
				this.OnStartGame();
				break;
			case EVENT_TYPE.KILL_BUG:
				this.OnKillBug( ( GameObject )param );
				break;
			case EVENT_TYPE.PAUSE:
				this.OnPause( ( bool )param );
				break;
			case EVENT_TYPE.DESTROY_BUG:
				this.OnDestroyBug( ( GameObject )param );
				break;
			case EVENT_TYPE.WAVE_CLEAR:
				this.OnWaveClear();
				break;
		}
	}

	/// <summary>
	/// Only list entries are dropped; a bug still inside the trigger is not added again until it
	/// leaves and re-enters, since OnTriggerEnter2D is the only place that adds to bugList.
	/// </summary>
	private void OnWaveClear ()
	{
		this.bugList.Clear();
		this.inAggroBugList.Clear();
		this.aggroBugList.Clear();
	}

	/// <summary>
	/// Resets the attack terms at game start, only for active flowers.
	/// </summary>
	private void OnStartGame ()
	{
		if( this.gameObject.activeSelf )
		{
			this.ballTerm = SettingVar.FIRST_BALL_TERM;
			this.lazerTerm = 0.8f;
		}
	}

	/// <summary>
	/// On pause the head snaps back to scale 1 so a half-finished squash is not left showing, the
	/// remaining intervals are saved and the coroutines stop. On resume a fresh Attack waits timer,
	/// and a running aggro loop restarts with the full AGGRO_ATTACK_DELAY.
	/// </summary>
	private void OnPause ( bool param )
	{
		if( this.kind != CANNON_KIND.LINE )
		{
			this.cannonObject.transform.DOScaleX( 1f, 0.0f );
		}

		if( param == true )
		{
			if( this.kind != CANNON_KIND.LINE )
			{
				this.cannonObject.transform.localScale = Vector3.one;
			}

			this.timer = SettingVar.SEED_TERM - this.tmpTimer;
			this.timer2 = SettingVar.AGGRO_ATTACK_DELAY - this.tmpTimer2;

			if( this.kind != CANNON_KIND.LINE )
			{
				this.StopCoroutine( attackCoroutine );
			}

			if( this.kind == CANNON_KIND.AGGRO && this.isAggroNow == true )
			{
				this.StopCoroutine( aggroAttackCoroutine );
			}

			this.isPause = true;
		}

		else
		{
			// Applies the one hit flagged by HitFlower while the game was paused.
			if( this.inPauseDamage == true )
			{
				this.inPauseDamage = false;

				this.HitFlower();
			}

			if( this.kind != CANNON_KIND.LINE )
			{
				this.attackCoroutine = this.StartCoroutine( this.Attack() );
			}

			if( this.kind == CANNON_KIND.AGGRO && this.isAggroNow == true )
			{
				this.timer2 = SettingVar.AGGRO_ATTACK_DELAY;
				this.aggroAttackCoroutine = this.StartCoroutine( this.AggroAttack() );
			}

			this.isPause = false;
		}
	}

	/// <summary>
	/// Removes the bug from the in-range and held lists; aggroBugList needs no cleanup because
	/// Attack rebuilds it before each use.
	/// </summary>
	private void OnKillBug ( GameObject param )
	{
		if( this.bugList.Contains( param ) )
		{
			this.bugList.Remove( param );
		}

		if( this.inAggroBugList.Contains( param ) )
		{
			this.inAggroBugList.Remove( param );
		}
	}

	/// <summary>
	/// Same removal as OnKillBug, for the DESTROY_BUG event.
	/// </summary>
	private void OnDestroyBug ( GameObject param )
	{
		if( this.bugList.Contains( param ) )
		{
			this.bugList.Remove( param );
		}

		if( this.inAggroBugList.Contains( param ) )
		{
			this.inAggroBugList.Remove( param );
		}
	}

	/// <summary>
	/// Each Enemy entering the trigger is appended, and the matching exit removes one occurrence.
	/// </summary>
	void OnTriggerEnter2D ( Collider2D col )
	{
		if( col.gameObject.CompareTag( "Enemy" ) )
		{
			bugList.Add( col.gameObject );
		}
	}

	void OnTriggerExit2D ( Collider2D col )
	{
		if( col.gameObject.CompareTag( "Enemy" ) )
		{
			bugList.Remove( col.gameObject );
		}
	}

	/// <summary>
	/// Loops until stopped. On each frame with targets and no pause it filters, picks the nearest
	/// target, acts by kind, plays the squash and sound, then waits SEED_TERM, or
	/// CANNON_FAST_LEVEL[lv] for FAST, so one shot cycle lasts 0.2 s plus that wait.
	/// </summary>
	public IEnumerator Attack ()
	{
		// 생성 시간 만큼 대기.
		yield return new WaitForSeconds( this.timer );

		while( true )
		{
			if( this.bugList.Count > 0 && this.isPause == false )
			{
				if( this.kind == CANNON_KIND.POISON )
				{
					// Bugs already poisoned are dropped from bugList so the flower moves on to
					// fresh targets; they come back only by re-entering the trigger.
					for( int i = this.bugList.Count - 1; i >= 0; i-- )
					{
						if( this.bugList[ i ].GetComponent<O_Enemy>().isPoisonState == true )
						{
							this.bugList.Remove( this.bugList[ i ] );
						}
					}
				}

				else if( this.kind == CANNON_KIND.AGGRO )
				{
					for( int i = this.aggroBugList.Count - 1; i >= 0; i-- )
					{
						this.aggroBugList.RemoveAt( i );
					}

					this.nowAggroCount = this.bugList.Count;

					for( int i = this.bugList.Count - 1; i >= 0; i-- )
					{
						// 어그로 된 벌레가 아니면 리스트에 담는다.
						if( this.bugList[ i ].GetComponent<O_Enemy>().isAggroState == false && this.aggroBugList.Contains( this.bugList[ i ] ) == false )
						{
							this.aggroBugList.Add( this.bugList[ i ] );
						}
					}

					// For example, 5 bugs in range with 2 already aggroed gives aggroBugList 3 and
					// nowAggroCount 2; a cap of 3 lets this pass pull one more, a cap of 2 does
					// not.
					this.nowAggroCount = this.bugList.Count - this.aggroBugList.Count;
				}

				// Non-AGGRO kinds act on any in-range bug; AGGRO needs a candidate not yet aggroed
				// and fewer aggroed bugs than its level cap. Otherwise the loop yields a frame and
				// checks again.
				if( ( this.bugList.Count > 0 && this.kind != CANNON_KIND.AGGRO ) || ( this.aggroBugList.Count > 0 && this.kind == CANNON_KIND.AGGRO && this.nowAggroCount < SettingVar.CANNON_AGGRO_LEVEL[ this.lv ] ) )
				{
					// Marks the start of a shot, which the pause remainder is measured from.
					this.tmpTimer = 0.0f;

					GameObject nearBug = null;

					if( this.kind == CANNON_KIND.AGGRO )
					{
						// Linear scan for the bug closest to the flower, starting from the first
						// entry and skipping null entries, which is how destroyed Unity objects
						// compare.
						nearBug = this.aggroBugList[ 0 ];

						for( int i = 0 ; i < this.aggroBugList.Count ; i++ )
						{
							if( this.aggroBugList[ i ] == null )
							{
								continue;
							}

							if( Vector3.Distance( this.transform.position, this.aggroBugList[ i ].transform.position ) < Vector3.Distance( this.transform.position, nearBug.transform.position ) )
							{
								nearBug = this.aggroBugList[ i ];
							}
						}
					}

					else
					{
						nearBug = this.bugList[ 0 ];

						for ( int i = 0; i < this.bugList.Count; i++ )
						{
							if( this.bugList[ i ] == null )
							{
								continue;
							}

							if ( Vector3.Distance( this.transform.position, this.bugList[ i ].transform.position ) < Vector3.Distance( this.transform.position, nearBug.transform.position ) )
							{
								nearBug = this.bugList[ i ];
							}
						}
					}

					// Pooled bullets exist only for BACK, FAST and SPLASH. If the pool has none
					// free, TryGetNextObject leaves bullet null and the shot is tried again next frame.
					if( nearBug != null && this.kind != CANNON_KIND.AGGRO && this.kind != CANNON_KIND.POISON )
					{
						// 방향 벡터.
						Vector3 dir = new Vector3( nearBug.transform.position.x, nearBug.transform.position.y, 0.0f ) - new Vector3( this.cannonObject.transform.position.x, this.cannonObject.transform.position.y, 0.0f );

						GameObject bullet = null;

						// Each pool spawns the bullet 0.1 units from the head toward the target,
						// in the XY plane.
						switch( this.kind )
						{
							case CANNON_KIND.BACK:
								this.bulletBack.TryGetNextObject( this.cannonObject.transform.position + ( dir.normalized * 0.1f ), Quaternion.identity, out bullet );
							break;

							case CANNON_KIND.FAST:
								this.bulletFast.TryGetNextObject( this.cannonObject.transform.position + ( dir.normalized * 0.1f ), Quaternion.identity, out bullet );
								break;

							case CANNON_KIND.SPLASH:
								this.bulletSplash.TryGetNextObject( this.cannonObject.transform.position + ( dir.normalized * 0.1f ), Quaternion.identity, out bullet );
								break;
						}

						if( bullet == null )
						{
							yield return null;
							continue;
						}

						// The bullet receives this flower's position as launchPos and its level.
						bullet.GetComponent<O_Bullet>().launchPos = this.transform.position;
						bullet.GetComponent<O_Bullet>().lv = this.lv;

						// 캐논 방향을 벌레 방향으로 회전한다.
						this.cannonObject.transform.up = dir;

						// 총알 위치를 캐논 방향으로 설정한다.
						Rigidbody2D bulletRigid = bullet.GetComponent<Rigidbody2D>();

						// 총알 방향을 캐논 방향으로 설정.
						bullet.transform.up = nearBug.transform.position - this.cannonObject.transform.position;

						// 총알을 캐논 방향으로 발사한다.
						if ( M_GameManager.Instance.isFast )
						{
							// While the game is in fast mode the force is scaled by FAST_SPEED;
							// the mode is read once, at launch.
							bulletRigid.AddForce( bullet.transform.up * SettingVar.BALL_VELOCITY * SettingVar.FAST_SPEED );
						}

						else if ( !M_GameManager.Instance.isFast )
						{
							bulletRigid.AddForce( bullet.transform.up * SettingVar.BALL_VELOCITY );
						}
					}

					// 어그로 꽃.
					else if( nearBug != null && this.kind == CANNON_KIND.AGGRO )
					{
						// The bug is told which flower pulled it, then held in inAggroBugList for
						// AggroAttack.
						nearBug.GetComponent<O_Enemy>().AggroHit( this.gameObject );

						this.inAggroBugList.Add( nearBug );

						// 공격 코루틴이 동작하지 않고 있다면 켜준다. -> 어그로 리스트에 벌레가 들어왔을 때.
						if( this.inAggroBugList.Count > 0 && this.isAggroNow == false )
						{
							// isAggroNow keeps a single AggroAttack loop running; AggroAttack
							// clears it when the held list empties, so the next pull starts a new
							// loop.
							this.isAggroNow = true;

							this.timer2 = SettingVar.AGGRO_ATTACK_DELAY;
							this.aggroAttackCoroutine = this.StartCoroutine( this.AggroAttack() );
						}
					}

					// 독꽃.
					else if( nearBug != null && this.kind == CANNON_KIND.POISON )
					{
						// Poisons the bug and posts a gas event at the flower's position.
						nearBug.GetComponent<O_Enemy>().PoisonHit( this.gameObject );

						M_EventManager.Instance.PostNotification( EVENT_TYPE.CREATE_POISON_GAS, this, this.transform.position );
					}

					// 캐논 사운드.
					this.cannonObject.transform.DOScaleX( 0.5f, 0.2f );
					// Squashes the head to half width over 0.2 s, waits those 0.2 s, then restores
					// it over 0.2 s while the interval wait below runs.
					M_SoundManager.Instance.flowerThrow.Play();
					yield return new WaitForSeconds( 0.2f );
					this.cannonObject.transform.DOScaleX( 1f, 0.2f );

					if( this.kind == CANNON_KIND.FAST )
					{
						yield return new WaitForSeconds( SettingVar.CANNON_FAST_LEVEL[ this.lv ] );
					}
					
					else
					{
						yield return new WaitForSeconds( SettingVar.SEED_TERM );
					}
				}
			}

			// Yields each frame so the endless loop does not block when nothing can be targeted.
			yield return null;
		}
	}

	/// <summary>
	/// Waits timer2, then every AGGRO_ATTACK_DELAY calls AggroAttack on each held bug, last to
	/// first, until inAggroBugList is empty; entries are removed by the KILL_BUG, DESTROY_BUG and
	/// WAVE_CLEAR handlers.
	/// </summary>
	public IEnumerator AggroAttack ()
	{
		yield return new WaitForSeconds( this.timer2 );

		while( this.inAggroBugList.Count > 0 ) 
		{
			// 어그로 선딜레이 초기화.
			this.tmpTimer2 = 0.0f;

			// 딜레이가 지나면 인식범위 안에있는 버그 한테 대미지를 준다.
			for( int i = this.inAggroBugList.Count - 1; i >= 0; i-- )
			{
				this.inAggroBugList[ i ].GetComponent<O_Enemy>().AggroAttack( this.gameObject );
			}

			yield return new WaitForSeconds( SettingVar.AGGRO_ATTACK_DELAY );
		}

		this.isAggroNow = false;
	}

	/// <summary>
	/// cannonObject is looked up again so this also works before Start has set it. Non-LINE flowers
	/// get separate head and base sprites; LINE flowers put topSprite on both children and ignore
	/// bottomSprite.
	/// </summary>
	public void UpgradeFlower( Sprite topSprite, Sprite bottomSprite, bool isUpgrade )
	{
		if( isUpgrade )
		{
			this.lv++;
		}

		this.cannonObject = this.transform.GetChild( 0 ).gameObject;

		if( this.kind != CANNON_KIND.LINE )
		{
			this.cannonObject.GetComponent<SpriteRenderer>().sprite = topSprite;
			this.gameObject.GetComponent<SpriteRenderer>().sprite = bottomSprite;
		}

		else
		{
			this.gameObject.transform.GetChild( 0 ).gameObject.GetComponent<SpriteRenderer>().sprite = topSprite;
			this.gameObject.transform.GetChild( 1 ).gameObject.GetComponent<SpriteRenderer>().sprite = topSprite;
		}
	}

	/// <summary>
	/// Restores full hp, notifies the gauge, and for non-LINE flowers pulses the head to 1.3 width
	/// over 0.3 s and back over 0.1 s.
	/// </summary>
	public void HealFlower ()
	{
		this.hp = SettingVar.FIRST_FLOWER_HP;

		// Flower 게이지 UI HIT.
		M_EventManager.Instance.PostNotification( EVENT_TYPE.DAMAGE_GAUGE, this, this.gameObject );

		// 커지게.
		if( this.kind != CANNON_KIND.LINE ) this.cannonObject.transform.DOScaleX( 1.3f, 0.3f ).OnComplete( () =>	{ this.cannonObject.transform.DOScaleX( 1f, 0.1f ); });
	}

	/// <summary>
	/// Each accepted hit costs one hp and starts a 0.6 s window in which further hits are dropped;
	/// while paused the hit is only flagged for OnPause. At 0 hp a LINE flower disables its edge
	/// collider and re-paths the bugs in range, and an AGGRO flower stops attacking and frees its
	/// held bugs; both destruction events are then posted.
	/// </summary>
	public void HitFlower ()
	{
		if( M_GameManager.Instance.isPause == false && this.isPossibleHit == true )
		{
			this.isPossibleHit = false;
			this.StartCoroutine( this.PossibleHit() );

			this.hp--;

			if( this.hp > 0 )
			{
				// Flower 게이지 UI HIT.
				M_EventManager.Instance.PostNotification( EVENT_TYPE.DAMAGE_GAUGE, this, this.gameObject );
			}
			
			else if( this.hp <= 0 && this.isDestroy == false )
			{
				// 꽃이 죽을 때 벌레들 대상 재설정.
				if( kind == CANNON_KIND.LINE )
				{
					this.gameObject.GetComponent<EdgeCollider2D>().enabled = false;

					for ( int i = 0; i < this.bugList.Count; i++ )
					{
						this.bugList[ i ].GetComponent<O_Enemy>().SetDestination();
					}
				}

				else if( kind == CANNON_KIND.AGGRO )
				{
					this.StopCoroutine( attackCoroutine );

					for( int i = 0; i < this.inAggroBugList.Count; i++ )
					{
						this.inAggroBugList[ i ].GetComponent<O_Enemy>().SetDestination();
						this.inAggroBugList[ i ].GetComponent<O_Enemy>().isAggroState = false;
						this.inAggroBugList[ i ].GetComponent<O_Enemy>().AggroLine.enabled = false;
					}
				}

				// 스테이지에서, 꽃이 죽었을 때.
				M_EventManager.Instance.PostNotification( EVENT_TYPE.DESTROY_FLOWER_IN_SETS, this, this.gameObject );

				// 대포마다 목적지 초기화. 꽃 죽을 때.
				M_EventManager.Instance.PostNotification( EVENT_TYPE.DESTROY_FLOWER, this, this.gameObject );
			}
		}

		else if( M_GameManager.Instance.isPause == true )
		{
			this.inPauseDamage = true;
		}
	}

	/// <summary>
	/// Same release of bugs as on death in HitFlower, without an hp change or events; other kinds
	/// are unaffected.
	/// </summary>
	public void SellLineOrAggro ()
	{
		// 꽃이 죽을 때 벌레들 대상 재설정.
		if( kind == CANNON_KIND.LINE )
		{
			this.gameObject.GetComponent<EdgeCollider2D>().enabled = false;

			for ( int i = 0; i < this.bugList.Count; i++ )
			{
				this.bugList[ i ].GetComponent<O_Enemy>().SetDestination();
			}
		}

		else if( kind == CANNON_KIND.AGGRO )
		{
			this.StopCoroutine( attackCoroutine );

			for( int i = 0; i < this.inAggroBugList.Count; i++ )
			{
				this.inAggroBugList[ i ].GetComponent<O_Enemy>().SetDestination();
				this.inAggroBugList[ i ].GetComponent<O_Enemy>().isAggroState = false;
				this.inAggroBugList[ i ].GetComponent<O_Enemy>().AggroLine.enabled = false;
			}
		}
	}

	public IEnumerator PossibleHit ()
	{
		yield return new WaitForSeconds( 0.6f );

		this.isPossibleHit = true;
	}

	/// <summary>
	/// Saves the current base sprite, shows damageSprite during a 0.5 s shake, then restores the
	/// saved sprite. DOPause first halts other tweens on this transform so they do not fight the
	/// shake.
	/// </summary>
	public void DamageFlower ( Sprite damageSprite )
	{
		M_EventManager.Instance.PostNotification( EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE, this, this.gameObject );

		// 스프라이트 바꾸기.
		Sprite tmpSprite = this.bottomSprite.sprite;
		this.bottomSprite.sprite = damageSprite;
		this.gameObject.transform.DOPause();

		this.gameObject.transform.DOShakePosition( 0.5f, 0.05f, 10, 90, false ).OnComplete( () =>
		{ 
			this.bottomSprite.sprite = tmpSprite;
		});
	}

	/// <summary>
	/// Shakes the first two children for 0.3 s, where LINE flowers keep their sprites.
	/// </summary>
	public void DamageWhiteFlower ()
	{
		M_EventManager.Instance.PostNotification( EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE, this, this.gameObject );

		this.gameObject.transform.GetChild( 0 ).DOPause();
		this.gameObject.transform.GetChild( 0 ).DOShakePosition( 0.3f, 0.03f, 10, 90, false );

		this.gameObject.transform.GetChild( 1 ).DOPause();
		this.gameObject.transform.GetChild( 1 ).DOShakePosition( 0.3f, 0.03f, 10, 90, false );
	}

	/// <summary>
	/// Plays the death sound; LINE flowers keep their sprites, and other kinds show damageSprite on
	/// the base.
	/// </summary>
	public void DieFlower ( Sprite damageSprite )
	{
		M_SoundManager.Instance.flowerDie.Play();

		if( kind != CANNON_KIND.LINE ) this.bottomSprite.sprite = damageSprite;
	}
}
