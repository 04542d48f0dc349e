/*
 * Lets the player drag a flower item with the pointer; a drop above the bottom panel posts a pick
 * notification with the item's kind and a create notification with its world point, and every drop
 * returns the item to its start.
 */
using ZennoVia;
using UnityEngine;
using UnityEngine.EventSystems;

public class O_DragObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Vector3 firstPosition; // 처음에 플레이어가 들고 있던 꽃가루 아이템 위치
    private float screenHeight;

    public int flowerKind;

    private void Start()
    {
        firstPosition = transform.position;
        screenHeight = Screen.height;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        transform.position = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // With a 1000-pixel-high screen and a fraction of 0.2, drops at y 200 or above count.
        if (eventData.position.y >= screenHeight * SettingVar.BOTTOM_UI_PANEL)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PICK_FLOWER, this, (EnumList.CANNON_KIND)flowerKind);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_FLOWER, this, Camera.main.ScreenToWorldPoint(transform.position));
        }

        // Runs on every drop, accepted or not.
        transform.position = firstPosition;
    }
}
