/*
 * Turns taps on the panel into world-space line segments, rejecting any segment whose nearest
 * point comes within SettingVar.PLAYER_RADIUS of SettingVar.PLAYER_POSITION. Awake caches line and
 * marker objects by name, and Start subscribes to M_EventManager so INIT_GAME resets markers,
 * sprites and line state. OnPointerClick keeps the last accepted tap as the start of the next
 * segment. In single-line mode it reshapes one line and toggles two markers; in two-line mode it
 * alternates between two line objects and cycles three markers. Every non-anchor tap starts
 * RetouchLine, which locks input for SettingVar.LINE_TERM seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using ZennoVia;

public class O_TouchPanel : MonoBehaviour, IPointerClickHandler, IEventListener
{       
    /// <summary>
    /// Chooses the mode in OnPointerClick: false reshapes only the first line, true alternates
    /// between both lines and uses all three markers.
    /// </summary>
    private bool isActiveTwoLine = false;
    /// <summary>
    /// True once an anchor tap is stored in beforePos; OnInitGame clears it so the next tap becomes
    /// a new anchor instead of drawing.
    /// </summary>
    private bool isBeforeTouch = false;
    /// <summary>
    /// Cleared by RetouchLine for LINE_TERM seconds; while it is false every click is ignored.
    /// </summary>
    private bool isRetouchPossible = true;
    /// <summary>
    /// Two-line mode only: which line object the next accepted tap draws. It flips only when a
    /// segment passes the player check.
    /// </summary>
    private bool isFirstLineTurn = true;
    /// <summary>
    /// Screen-space pointer positions: beforePos is the start of the next segment, afterPos is the
    /// tap being tested.
    /// </summary>
    private Vector2 beforePos, afterPos;
    private float degree;
    /// <summary>
    /// Which marker the next accepted tap moves. It toggles 2 and 1 in single-line mode and cycles
    /// 2, 3, 1 in two-line mode; an anchor tap sets it to 2.
    /// </summary>
    private int clickPositionOrder;
    /// <summary>
    /// Public, but Awake and OnInitGame overwrite these references by looking up scene objects by
    /// name, so inspector assignments for them do not survive.
    /// </summary>
    public GameObject firstLineObject, secondLineObject;
    public LineRenderer firstLineRenderer, secondLineRenderer;
    public BoxCollider2D firstLineCollider, secondLineCollider;
    /// <summary>
    /// Not looked up in code; OnInitGame copies one of these onto all three markers according to
    /// the cannon kind.
    /// </summary>
    public Sprite clickPositionYellow, clickPositionRed, clickPositionBlue, clickPositionGreen, clickPositionPurple;
    public GameObject clickPositionObject1, clickPositionObject2, clickPositionObject3;
    /// <summary>
    /// Width of the first line's collider as authored, read once in Awake. The single-line branch
    /// reuses it so that only the collider height follows the segment length.
    /// </summary>
    private float firstColliderX;
    /// <summary>
    /// Filled in Awake from objects named DragObject0 to DragObject5.
    /// </summary>
    private GameObject[] dragObject = new GameObject[6];

    //드래그 관련 변수들
    private float dist;
    /// <summary>
    /// Screen-space vector from beforePos to afterPos, used for both the angle and the midpoint of
    /// the line.
    /// </summary>
    private Vector2 dir;
    private float worldDist;
    private Vector2 tmp;

    /// <summary>
    /// Runs before Start, so the cached references and firstColliderX exist before any event or
    /// click. If O_FirstLine or O_SecondLine is not found, the GetComponent calls below throw.
    /// </summary>
    void Awake()
    {
        //라인들을 찾아옵니다.
        firstLineObject = GameObject.Find("O_FirstLine");
        secondLineObject = GameObject.Find("O_SecondLine");
        firstLineRenderer = firstLineObject.GetComponent<LineRenderer>();
        secondLineRenderer = secondLineObject.GetComponent<LineRenderer>();
        firstLineCollider = firstLineObject.GetComponent<BoxCollider2D>();
        secondLineCollider = secondLineObject.GetComponent<BoxCollider2D>();
        firstColliderX = firstLineCollider.size.x;

        //클릭 포지션들을 찾아옵니다.
        clickPositionObject1 = GameObject.Find("O_ClickPosition1");
        clickPositionObject2 = GameObject.Find("O_ClickPosition2");
        clickPositionObject3 = GameObject.Find("O_ClickPosition3");

        //꽃 드래그 오브젝트들을 찾아옵니다.
        for (int i = 0; i < dragObject.Length; i++)
        {
            dragObject[i] = GameObject.Find("DragObject" + i.ToString());
        }

    }
    void Start()
    {
        // The INIT_EVENT_LISTENER_IN_MANAGER subscription is added only here. InitEventListener
        // adds the INIT_GAME subscription, and OnInitEventListenerInManager adds it again whenever
        // the manager raises that event.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
    }

    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        // Only INIT_GAME and INIT_EVENT_LISTENER_IN_MANAGER are handled; sender and param are
        // ignored, and any other event type does nothing.
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_GAME:
                OnInitGame();
                break;
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            default:
                break;
        }
    }

    void OnCreateDragUI(int flowerKind)
    {
    }

    void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    /// <summary>
    /// Resets the panel for a new round: marker order, cached references, marker scale and sprite,
    /// and line visibility and collision. firstColliderX keeps the width read in Awake.
    /// </summary>
    void OnInitGame()
    {
        // The first tap of the round overwrites this with 2 before any segment is drawn.
        clickPositionOrder = 1;
        //라인옵젝트들을 찾아옵니다.
        firstLineObject = GameObject.Find("O_FirstLine");
        secondLineObject = GameObject.Find("O_SecondLine");
        //클릭 포지션들을 찾아옵니다.
        clickPositionObject1 = GameObject.Find("O_ClickPosition1");
        clickPositionObject2 = GameObject.Find("O_ClickPosition2");
        clickPositionObject3 = GameObject.Find("O_ClickPosition3");
        //라인렌더러들을 찾아옵니다.
        firstLineRenderer = firstLineObject.GetComponent<LineRenderer>();
        secondLineRenderer = secondLineObject.GetComponent<LineRenderer>();
        firstLineCollider = firstLineObject.GetComponent<BoxCollider2D>();
        secondLineCollider = secondLineObject.GetComponent<BoxCollider2D>();
        //클릭포지션 스케일들을 초기화합니다.
        clickPositionObject1.transform.DOScale(0, 0);
        clickPositionObject2.transform.DOScale(0, 0);
        clickPositionObject3.transform.DOScale(0, 0);
        //클릭포지션 스프라이트들을 초기화해줍니다.
        switch (M_GameManager.Instance.nowCannon)
        {
            case EnumList.CANNON_KIND.SHOOT:
                clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionRed;
                clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionRed;
                clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionRed;
                break;
            case EnumList.CANNON_KIND.BACK:
                clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionBlue;
                clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionBlue;
                clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionBlue;
                break;
            case EnumList.CANNON_KIND.POISON:
                clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionPurple;
                clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionPurple;
                clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionPurple;
                break;
            case EnumList.CANNON_KIND.SPLASH:
                clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionYellow;
                clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionYellow;
                clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionYellow;
                break;
            default:
                break;
        }

        #region lineRenderer
        //라인 스프라이트들을 비활성화해줍니다.
        firstLineObject.GetComponent<SpriteRenderer>().enabled = false;
        secondLineObject.GetComponent<SpriteRenderer>().enabled = false;
        //라인 콜라이더들을 비활성화해줍니다.
        firstLineObject.GetComponent<BoxCollider2D>().enabled = false;
        secondLineObject.GetComponent<BoxCollider2D>().enabled = false;
        #endregion
        isBeforeTouch = false;
    }

    /// <summary>
    /// Coroutine started on each non-anchor tap; it blocks OnPointerClick for SettingVar.LINE_TERM
    /// seconds and then reopens input.
    /// </summary>
    public IEnumerator RetouchLine() {
        isRetouchPossible = false;
        yield return new WaitForSeconds(SettingVar.LINE_TERM);
        isRetouchPossible = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Single-line mode. A click during the cooldown matches neither branch and is dropped.
        if (!isActiveTwoLine && isRetouchPossible)//선을 그을 수 있는 상황
        {
            // Anchor tap: nothing is drawn yet. It stores the screen position, grows marker 1
            // there and collapses the line renderer to a single point.
            if (!isBeforeTouch)//현재 터치가 1번 했어야 했는데, isBeforeTouch가 false라서 이전에 터치한 적이 없다.
            {
                //1st
                beforePos = eventData.position;
                Vector2 first_touch_world_pos = Camera.main.ScreenToWorldPoint(beforePos);
                isBeforeTouch = true;//터치 1회 활성화
                clickPositionObject1.transform.position = first_touch_world_pos;
                clickPositionObject1.transform.DOScale(1, 0.2f);
                firstLineRenderer.SetPosition(0, first_touch_world_pos);//라인 첫 위치
                firstLineRenderer.SetPosition(1, first_touch_world_pos);//라인 두 위치
                // Marker 2 receives the next accepted tap.
                clickPositionOrder = 2;
            }
            else if (isBeforeTouch)
            {
                //Before Pos와 After Pos 다르게 하여 길이 생성
                StartCoroutine(RetouchLine());
                // The cooldown was started before validation, so a rejected tap still locks input
                // for LINE_TERM seconds.
                afterPos = eventData.position;
                
                dist = Vector2.Distance(beforePos, afterPos);
                dir = afterPos - beforePos;
                worldDist = Vector2.Distance(Camera.main.ScreenToWorldPoint(afterPos), Camera.main.ScreenToWorldPoint(beforePos));
                // Atan2(x, y) measures the clockwise angle from screen up, and subtracting it from
                // 360 gives Unity's counterclockwise z rotation. Example: dir (1, 0) gives 90, so
                // degree is 270 and the line points right; dir (0, 1) gives 360 % 360 = 0.
                degree = (360 - (Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg)) % 360;
                
                Vector2 leftPos = Camera.main.ScreenToWorldPoint(beforePos);
                Vector2 rightPos = Camera.main.ScreenToWorldPoint(afterPos);

                Vector2 vecA = rightPos - leftPos;
                float distLeftRight = Vector2.Distance(rightPos, leftPos);

                // Projects the player onto the infinite line through the two taps. innerProduct is
                // the signed distance along vecA from leftPos to the foot of the perpendicular.
                Vector2 vecB = SettingVar.PLAYER_POSITION - leftPos;
                float innerProduct = Vector2.Dot(vecA.normalized, vecB);

                Vector2 projectPoint = new Vector2(leftPos.x + vecA.normalized.x * innerProduct, leftPos.y + vecA.normalized.y * innerProduct);

                float distRightProjPoint = Vector2.Distance(rightPos, projectPoint);
                float distLeftProjPoint = Vector2.Distance(leftPos, projectPoint);

                // Clamps the projection to the segment: a foot farther from one end than the
                // segment is long lies past the other end, so that end becomes the nearest point.
                // Example: taps (0,0) and (4,0) with the player at (-2,1) give a foot at (-2,0),
                // which is 6 from rightPos against a length of 4. projectPoint becomes (0,0), and
                // the player distance is about 2.24.
                if (distRightProjPoint > distLeftProjPoint)
                {
                    if (distRightProjPoint > worldDist) {
                        projectPoint = leftPos;
                    }
                }
                else if (distLeftProjPoint > worldDist)
                {
                    projectPoint = rightPos;
                }

                // The segment is accepted only if its nearest point stays outside the player's
                // radius; otherwise nothing changes and beforePos keeps the old anchor. Two taps
                // on the same point give a zero vecA, whose normalized value is zero, so the test
                // uses that point alone.
                if (SettingVar.PLAYER_RADIUS < Vector2.Distance(SettingVar.PLAYER_POSITION, projectPoint))
                {
                    // This branch sizes the collider instead of scaling the object, keeping the
                    // authored width and setting the height to the world length; the line's sprite
                    // stays disabled.
                    firstLineObject.GetComponent<BoxCollider2D>().enabled = true;
                    firstLineObject.GetComponent<BoxCollider2D>().size = new Vector2(firstColliderX, worldDist);
                    firstLineObject.transform.DORotate(new Vector3(0, 0, degree), 0);
                    // Midpoint of the two taps, taken in screen space and then converted to world
                    // space.
                    tmp = Camera.main.ScreenToWorldPoint(beforePos + new Vector2(dir.x * 0.5f, dir.y * 0.5f));
                    
                    firstLineObject.transform.DOMove(new Vector3(tmp.x, tmp.y, 0), 0);
                

                    // Markers 1 and 2 take turns marking the newest tap while the other shrinks to
                    // 0.7. The renderer point with the matching index moves with them, so the
                    // renderer always spans the last two accepted taps.
                    if (clickPositionOrder == 1)
                    {   //두번째클릭
                        clickPositionObject1.transform.position = rightPos;
                        clickPositionObject1.transform.DOScale(1, 0.2f);
                        clickPositionObject2.transform.DOScale(0.7f, 0.2f);
                        firstLineRenderer.SetPosition(0, rightPos);//라인 첫 위치
                        clickPositionOrder = 2;
                    }
                    else if (clickPositionOrder == 2)
                    {
                        clickPositionObject2.transform.position = rightPos;
                        clickPositionObject1.transform.DOScale(0.7f, 0.2f);
                        clickPositionObject2.transform.DOScale(1, 0.2f);
                        firstLineRenderer.SetPosition(1, rightPos);//라인 두 위치
                        clickPositionOrder = 1;
                    }
                    // The accepted tap becomes the start of the next segment, which chains
                    // segments end to end.
                    beforePos = afterPos;
                }
            }
        }
        else if (isActiveTwoLine && isRetouchPossible)
        {
            // Two-line anchor tap: like the single-line one, but it leaves the line renderer
            // points untouched.
            if (!isBeforeTouch)//현재 터치가 1번 했어야 했는데, isBeforeTouch가 false라서 이전에 터치한 적이 없다.
            {
                //1st
                beforePos = eventData.position;
                Vector2 first_touch_world_pos = Camera.main.ScreenToWorldPoint(beforePos);
                isBeforeTouch = true;//터치 1회 활성화
                clickPositionObject1.transform.position = first_touch_world_pos;
                clickPositionObject1.transform.DOScale(1, 0.2f);
                clickPositionOrder = 2;
            }
            else if (isBeforeTouch)
            {
                //Before Pos와 After Pos 다르게 하여 길이 생성
                StartCoroutine(RetouchLine());
                #region firstLine
                // Accepted taps alternate between the first and second line objects, so the two
                // latest segments stay on screen.
                if (isFirstLineTurn)
                {
                    afterPos = eventData.position;
                    
                    dist = Vector2.Distance(beforePos, afterPos);
                    dir = afterPos - beforePos;
                    worldDist = Vector2.Distance(Camera.main.ScreenToWorldPoint(afterPos), Camera.main.ScreenToWorldPoint(beforePos));
                    degree = (360 - (Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg)) % 360;
                    
                    Vector2 leftPos = Camera.main.ScreenToWorldPoint(beforePos);
                    Vector2 rightPos = Camera.main.ScreenToWorldPoint(afterPos);

                    Vector2 vecA = rightPos - leftPos;
                    float distLeftRight = Vector2.Distance(rightPos, leftPos);

                    Vector2 vecB = SettingVar.PLAYER_POSITION - leftPos;
                    float innerProduct = Vector2.Dot(vecA.normalized, vecB);

                    Vector2 projectPoint = new Vector2(leftPos.x + vecA.normalized.x * innerProduct, leftPos.y + vecA.normalized.y * innerProduct);

                    float distRightProjPoint = Vector2.Distance(rightPos, projectPoint);
                    float distLeftProjPoint = Vector2.Distance(leftPos, projectPoint);

                    //끝쪽의 선과 플레이어 사이의 거리가 반지름보다 작으면 조정해줄 필요가 있어보인다.
                    if (distRightProjPoint > distLeftProjPoint)
                    {
                        if (distRightProjPoint > worldDist) {
                            projectPoint = leftPos;
                        }                       
                    }
                    else if (distLeftProjPoint > worldDist)
                    {
                        projectPoint = rightPos;
                    }

                    if (SettingVar.PLAYER_RADIUS < Vector2.Distance(SettingVar.PLAYER_POSITION, projectPoint))
                    {
                        // Here the object itself is scaled along Y to 1.15 times the world length,
                        // so its sprite and collider stretch together. For example, a 2-unit
                        // segment gives a Y scale of 2.3.
                        firstLineObject.GetComponent<SpriteRenderer>().enabled = true;
                        firstLineObject.GetComponent<BoxCollider2D>().enabled = true;
                        //길이 늘이기
                        firstLineObject.transform.DOScaleY(worldDist * 1.15f, 0);
                        //회전시키기
                        firstLineObject.transform.DORotate(new Vector3(0, 0, degree), 0);
                        tmp = Camera.main.ScreenToWorldPoint(beforePos + new Vector2(dir.x * 0.5f, dir.y * 0.5f));
                        firstLineObject.transform.DOMove(new Vector3(tmp.x, tmp.y, 0), 0);



                        // Markers cycle 1, 2, 3: the marker at the newest tap grows to full size
                        // and the previous one shrinks to 0.7.
                        if (clickPositionOrder == 1)
                        {   //두번째클릭
                            clickPositionObject1.transform.position = rightPos;
                            clickPositionObject1.transform.DOScale(1, 0.2f);
                            clickPositionObject2.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject3.transform.DOScale(0.7f, 0.2f);
                            clickPositionOrder = 2;
                        }
                        else if (clickPositionOrder == 2)
                        {
                            clickPositionObject2.transform.position = rightPos;
                            clickPositionObject1.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject2.transform.DOScale(1, 0.2f);
                            clickPositionOrder = 3;
                        }
                        else if (clickPositionOrder == 3)
                        {
                            clickPositionObject3.transform.position = rightPos;
                            clickPositionObject1.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject2.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject3.transform.DOScale(1, 0.2f);
                            clickPositionOrder = 1;
                        }
                        beforePos = afterPos;
                        // Flipped only on acceptance, so a rejected tap tries the same line again.
                        isFirstLineTurn = false;
                    }
                }
                #endregion
                #region secondline
                else if (!isFirstLineTurn)
                {
                    // Second line: the same geometry and player check as the first line, applied
                    // to secondLineObject.
                    afterPos = eventData.position;
                   
                    dist = Vector2.Distance(beforePos, afterPos);
                    dir = afterPos - beforePos;
                    worldDist = Vector2.Distance(Camera.main.ScreenToWorldPoint(afterPos), Camera.main.ScreenToWorldPoint(beforePos));
                    degree = (360 - (Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg)) % 360;

                    Vector2 leftPos = Camera.main.ScreenToWorldPoint(beforePos);
                    Vector2 rightPos = Camera.main.ScreenToWorldPoint(afterPos);

                    Vector2 vecA = rightPos - leftPos;
                    float distLeftRight = Vector2.Distance(rightPos, leftPos);

                    Vector2 vecB = SettingVar.PLAYER_POSITION - leftPos;
                    float innerProduct = Vector2.Dot(vecA.normalized, vecB);

                    Vector2 projectPoint = new Vector2(leftPos.x + vecA.normalized.x * innerProduct, leftPos.y + vecA.normalized.y * innerProduct);

                    float distRightProjPoint = Vector2.Distance(rightPos, projectPoint);
                    float distLeftProjPoint = Vector2.Distance(leftPos, projectPoint);

                    //끝쪽의 선과 플레이어 사이의 거리가 반지름보다 작으면 조정해줄 필요가 있어보인다.
                    if (distRightProjPoint > distLeftProjPoint)
                    {
                        if (distRightProjPoint > worldDist) {
                            projectPoint = leftPos;
                        }
                    }
                    else if (distLeftProjPoint > worldDist)
                    {
                        projectPoint = rightPos;
                    }

                    if (SettingVar.PLAYER_RADIUS < Vector2.Distance(SettingVar.PLAYER_POSITION, projectPoint))
                    {
                        secondLineObject.GetComponent<SpriteRenderer>().enabled = true;
                        secondLineObject.GetComponent<BoxCollider2D>().enabled = true;
                        //길이 늘이기
                        secondLineObject.transform.DOScaleY(worldDist * 1.15f, 0);
                        //회전시키기
                        secondLineObject.transform.DORotate(new Vector3(0, 0, degree), 0);
                        tmp = Camera.main.ScreenToWorldPoint(beforePos + new Vector2(dir.x * 0.5f, dir.y * 0.5f));
                        secondLineObject.transform.DOMove(new Vector3(tmp.x, tmp.y, 0), 0);

                        if (clickPositionOrder == 1)
                        {   //두번째클릭
                            // Unlike the first-line branch, this one also re-enables the marker's
                            // sprite renderer.
                            clickPositionObject1.GetComponent<SpriteRenderer>().enabled = true;
                            clickPositionObject1.transform.position = rightPos;
                            clickPositionObject1.transform.DOScale(1, 0.2f);
                            clickPositionObject2.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject3.transform.DOScale(0.7f, 0.2f);
                            clickPositionOrder = 2;
                        }
                        else if (clickPositionOrder == 2)
                        {
                            clickPositionObject2.GetComponent<SpriteRenderer>().enabled = true;
                            clickPositionObject2.transform.position = rightPos;
                            clickPositionObject1.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject2.transform.DOScale(1, 0.2f);
                            clickPositionObject3.transform.DOScale(0.7f, 0.2f);
                            clickPositionOrder = 3;
                        }
                        else if (clickPositionOrder == 3)
                        {
                            clickPositionObject3.GetComponent<SpriteRenderer>().enabled = true;
                            clickPositionObject3.transform.position = rightPos;
                            clickPositionObject1.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject2.transform.DOScale(0.7f, 0.2f);
                            clickPositionObject3.transform.DOScale(1, 0.2f);
                            clickPositionOrder = 1;
                        }
                        // Handing back to the first line means the next accepted tap replaces the
                        // older of the two segments.
                        beforePos = afterPos;
                        isFirstLineTurn = true;
                    }
                }
                #endregion
            }
        }
    }
}
