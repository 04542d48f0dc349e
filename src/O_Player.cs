/*
 * Finds and hides the player's six cannon objects at start, shows the one matching the game
 * manager's chosen kind on INIT_CANNON, and spins the player endlessly on START_GAME or INIT_GAME.
 */
using UnityEngine;
using ZennoVia;
using static ZennoVia.EnumList;
using DG.Tweening;

public class O_Player : MonoBehaviour, IEventListener
{
	// 캐논.
	private GameObject cannonFast;
	private GameObject cannonBack;
	private GameObject cannonPoison;
	private GameObject cannonSplash;
	private GameObject cannonLazer;
	private GameObject cannonStun;

	/// <summary>
	/// GameObject.Find only sees active objects, so the cannons must be found here before they are
	/// deactivated; a later Find would not return them.
	/// </summary>
	void Start () 
	{
		// 게임 시작 시, 캐논 초기화.
		this.cannonFast	= GameObject.Find( "O_CannonFast" );
		this.cannonBack = GameObject.Find( "O_CannonBack" );
		this.cannonPoison = GameObject.Find( "O_CannonPoison" );
		this.cannonSplash = GameObject.Find( "O_CannonSplash" );
		this.cannonLazer = GameObject.Find( "O_CannonLazer" );
		this.cannonStun = GameObject.Find( "O_CannonStun" );

		this.cannonFast.SetActive( false );
		this.cannonBack.SetActive( false );
		this.cannonPoison.SetActive( false );
		this.cannonSplash.SetActive( false );
		this.cannonLazer.SetActive( false );
		this.cannonStun.SetActive( false );

		this.InitEventListener();
	}

	private void InitEventListener ()
	{
		// 게임 시작 시 캐논 초기화.
		M_EventManager.Instance.AddListener( EVENT_TYPE.INIT_CANNON, this.OnEvent );

		// 게임 레벨 시작.
		M_EventManager.Instance.AddListener( EVENT_TYPE.START_GAME, this.OnEvent );

		// 게임 시작 시 초기화.
		M_EventManager.Instance.AddListener( EVENT_TYPE.INIT_GAME, this.OnEvent );
	}

	public void OnEvent ( EVENT_TYPE eventType, Component sender, object param = null )
	{
		switch( eventType )
		{
			case EVENT_TYPE.INIT_CANNON:
				this.OnInitCannon();
				break;
			case EVENT_TYPE.START_GAME:
				this.OnStartGame();
				break;
			case EVENT_TYPE.INIT_GAME:
				this.OnStartGame();
				break;
		}
	}

	/// <summary>
	/// Only FAST, BACK, POISON and SPLASH activate a cannon; any other kind changes nothing.
	/// </summary>
	private void OnInitCannon ()
	{
		CANNON_KIND nowCannon = M_GameManager.Instance.nowCannon;

		// 꽃 종류에 맞는 캐논 활성화.
		switch( nowCannon )
		{
			case CANNON_KIND.FAST:
				this.cannonFast.SetActive( true );
				break;
			case CANNON_KIND.BACK:
				this.cannonBack.SetActive( true );
				break;
			case CANNON_KIND.POISON:
				this.cannonPoison.SetActive( true );
				break;
			case CANNON_KIND.SPLASH:
				this.cannonSplash.SetActive( true );
				break;
		}
	}

	private void OnStartGame ()
	{
		// 캐논 돌리기.
		// The spin started by INIT_GAME or an earlier START_GAME is replaced, not stacked.
		this.transform.DOKill();
		// One full turn every 8 s at constant speed, repeated forever by SetLoops(-1).
		this.transform.DORotate( new Vector3( 0.0f, 0.0f, 360.0f ), 8.0f, RotateMode.FastBeyond360 ).SetLoops( -1 ).SetEase( AnimationCurve.Linear( 0, 0, 1, 1 ) );
	}
}
