/*
 * Shakes the camera briefly each time a SHAKE_CAMERA event arrives.
 */
using UnityEngine;
using ZennoVia;
using static ZennoVia.EnumList;
using DG.Tweening;

public class O_MainCamera : MonoBehaviour, IEventListener
{
	// 카메라.
	private Camera thisCamera;
	private Vector3 firstCameraPosition;
	
	void Start () 
	{
		this.thisCamera = this.GetComponent<Camera>();
		this.InitEventListener();
		this.firstCameraPosition = this.transform.position;
	}

	private void InitEventListener()
	{
		// 카메라 흔들림.
		M_EventManager.Instance.AddListener( EVENT_TYPE.SHAKE_CAMERA, this.OnEvent );
	}

	public void OnEvent ( EVENT_TYPE eventType, Component sender, object param = null )
	{
		switch( eventType )
		{
			case EVENT_TYPE.SHAKE_CAMERA:
				this.OnShakeCamera();
				break;
		}
	}

	/// <summary>
	/// Pauses any running shake and snaps back to the start position so repeated shakes never
	/// drift; SetUpdate(true) runs the 0.05 s shake on unscaled time, so it plays even while
	/// timeScale is zero.
	/// </summary>
	private void OnShakeCamera()
	{
		this.thisCamera.DOPause();
		this.transform.position = this.firstCameraPosition;
		this.thisCamera.DOShakePosition( 0.05f, 0.1f, 10, 90, true ).SetUpdate( true );
	}
}
