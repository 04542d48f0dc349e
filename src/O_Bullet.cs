using UnityEngine;
using ZennoVia;

public class O_Bullet : MonoBehaviour, IEventListener
{
	Rigidbody2D ballRigidbody;
	public Vector3 launchPos;
	public int lv;

	// Use this for initialization
	void OnEnable()
	{
		// The listeners are added each time the pool hands the bullet out and removed whenever it
		// is deactivated.
		InitEventListener();
		ballRigidbody = GetComponent<Rigidbody2D>();
	}

	void OnDisable()
	{
		RemoveEventListener();
	}

	void InitEventListener()
	{
		M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
		M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.FAST_SPEED, OnEvent);
	}

	public void RemoveEventListener()
	{
		M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
		M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.FAST_SPEED, OnEvent);
	}

	public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
			case EnumList.EVENT_TYPE.PAUSE:
				// The param must be a boxed bool, or the cast throws.
				OnPause((bool)param);
				break;
			case EnumList.EVENT_TYPE.FAST_SPEED:
				OnFastSpeed((bool)param);
				break;
		}
	}
	void OnPause(bool param)
	{
		if (param)
        {
			// Sleep also drops a launch force not yet applied (a bullet fired just before the pause).
			ballRigidbody.Sleep();
        }
		else if(!param)
        {
			// Unpausing re-applies the launch force along transform.up, times FAST_SPEED while
			// fast-play is on, as at launch.
			ballRigidbody.AddForce(transform.up * SettingVar.BALL_VELOCITY * (M_GameManager.Instance.isFast ? SettingVar.FAST_SPEED : 1));
		}
	}
	void OnFastSpeed(bool param)
	{
		if (param)
		{
			// Velocity is cleared before each push so the force does not stack on the current
			// speed.
			ballRigidbody.velocity = Vector2.zero;
			ballRigidbody.AddForce(transform.up * SettingVar.BALL_VELOCITY * SettingVar.FAST_SPEED);
		}
		else if (!param)
		{
			ballRigidbody.velocity = Vector2.zero;
			ballRigidbody.AddForce(transform.up * SettingVar.BALL_VELOCITY);
		}
	}
	void Update()
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);

		// A bullet counts as off screen once its centre leaves the view, even while its sprite is
		// still partly visible.
		if (screenPos.x > Screen.width || screenPos.x < 0 || screenPos.y > Screen.height || screenPos.y < 0)
		{
			RemoveEventListener();

			gameObject.SetActive(false);
		}
	}
}
