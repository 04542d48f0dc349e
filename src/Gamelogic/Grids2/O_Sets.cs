/*
 * Builds a grid of cells centred on this object and turns cell taps into planting, selecting,
 * moving and upgrading flowers, with clickMode deciding what a tap on a highlighted (settable)
 * cell does. Flower objects are not made here: the class posts events such as CREATE_FLOWER with a
 * cell position and takes the new flower back in OnSetFlowerGrid, where hasPendingGrid and
 * pendingGrid name the cell it asked for. flowerList is the only record of occupied cells, read by
 * IsFree and FlowerAt to choose which cells to highlight. Line flowers span every cell between two
 * ends, planted in two taps with whiteFlower holding the half-made one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZennoVia;
using static ZennoVia.EnumList;

namespace Gamelogic.Grids2
{
    /// <summary>
    /// O_Sets.cs
    /// - 꽃을 심는 7 x 9 격자(O_SetCell)를 만들고 관리한다
    /// - 칸 터치(GridEventTrigger)로 꽃 생성, 선택, 이동, 라인꽃 강화를 처리한다
    /// </summary>
    public class O_Sets : MonoBehaviour, IEventListener
    {
        /// <summary>
        /// Chooses what ClickGrid does with a tap on a settable cell: PICK plants pickKind,
        /// WHITE_SECOND places a line flower's second end, MOVE moves selectFlower and
        /// WHITE_UPGRADE stretches it. In NONE a tap can only select. ResetCells puts the mode back
        /// to NONE, so any new mode must be set after calling it.
        /// </summary>
        enum CLICK_MODE { NONE, PICK, WHITE_SECOND, MOVE, WHITE_UPGRADE }

        /// <summary>
        /// Sprite slots per flower kind, so each kind's levels must stay within 0 to 4 to land on
        /// that kind's own slots.
        /// </summary>
        const int LEVEL_COUNT = 5;

        /// <summary>
        /// RefreshCells uses HIDE_COLOR while the grid is hidden, otherwise SETTABLE_COLOR for
        /// settable cells and GRID_COLOR for the rest; SELECT_COLOR is painted on top only by the
        /// select methods and lasts until the next RefreshCells.
        /// </summary>
        static readonly Color HIDE_COLOR = new Color(1, 1, 1, 0);
        static readonly Color GRID_COLOR = new Color(1, 1, 1, 0.3f);
        static readonly Color SETTABLE_COLOR = new Color(0.4f, 1, 0.4f, 0.6f);
        static readonly Color SELECT_COLOR = new Color(1, 0.9f, 0.3f, 0.7f);

        public Sprite cellSprite;
        /// <summary>
        /// World distance between cell centres, used both to lay out cells in Awake and to map
        /// positions back in WorldToGrid.
        /// </summary>
        public float cellSize = 0.9f;
        // 꽃 종류 x 레벨 스프라이트 (index = kind * 5 + lv)
        public Sprite[] flowerTopSprite = new Sprite[30];
        /// <summary>
        /// Thirty slots hold six kinds of five levels; FlowerSprite gives null for an index past
        /// the end instead of throwing.
        /// </summary>
        public Sprite[] flowerBottomSprite = new Sprite[30];
        /// <summary>
        /// When set, OnClick ignores player taps, so only the Tutorial* methods reach ClickGrid,
        /// and OnInitWave skips restoring saved flowers.
        /// </summary>
        public bool isTutorial;

        /// <summary>
        /// Filled once in Awake; its keys are the playable area, so ContainsKey is the bounds check
        /// used by IsFree and WorldToGrid.
        /// </summary>
        private Dictionary<GridPoint2, O_SetCell> grid;
        /// <summary>
        /// Searched linearly by FlowerAt. Entries can be destroyed objects, which Unity's null
        /// comparison lets the loops skip.
        /// </summary>
        private List<O_Flower> flowerList = new List<O_Flower>();
        /// <summary>
        /// Centre cell by integer division: a width of 7 and height of 9 give (3, 4). IsFree never
        /// reports it free, so nothing is planted there, and tapping it selects the mother.
        /// </summary>
        private GridPoint2 motherGrid = new GridPoint2(SettingVar.GRID_WIDTH / 2, SettingVar.GRID_HEIGHT / 2);

        private CLICK_MODE clickMode = CLICK_MODE.NONE;
        private CANNON_KIND pickKind = CANNON_KIND.EMPTY;
        /// <summary>
        /// Target of heal, upgrade, move and line upgrade; cleared when that flower is removed or
        /// the mother cell is tapped.
        /// </summary>
        private O_Flower selectFlower;
        private O_Flower whiteFlower;       // 첫 끝만 심은 라인꽃
        private O_Flower newFlower;         // SET_FLOWER_GRID 로 막 받은 꽃
        /// <summary>
        /// True while this class posts a create or load event, so OnSetFlowerGrid uses pendingGrid
        /// rather than the drop position; OnSetFlowerGrid clears it, and callers clear it again
        /// after posting.
        /// </summary>
        private bool hasPendingGrid;
        private GridPoint2 pendingGrid;     // 심는 중인 칸
        private flowerInfo loadInfo;        // 불러오는 중인 꽃 정보
        private Vector3 dropPosition;       // 씨앗을 떨어뜨린 곳
        /// <summary>
        /// Starts false, so every cell is HIDE_COLOR whatever its settable state until
        /// GridAlphaControl or ClickActiveGrid turns it on.
        /// </summary>
        private bool isGridShow;

        public Dictionary<GridPoint2, O_SetCell> Grid
        {
            get { return grid; }
        }

        void Awake()
        {
            // 가운데 칸(3, 4)이 O_SetGrid 위치에 오도록 칸을 만든다
            grid = new Dictionary<GridPoint2, O_SetCell>();
            for (int x = 0; x < SettingVar.GRID_WIDTH; x++)
            {
                for (int y = 0; y < SettingVar.GRID_HEIGHT; y++)
                {
                    GameObject cellObject = new GameObject("Cell_" + x + "_" + y, typeof(SpriteRenderer));
                    cellObject.transform.SetParent(transform);
                    // Offsets from motherGrid set the layout: with motherGrid (3, 4) and cellSize
                    // 0.9, cell (0, 0) sits at (-2.7, -3.6) from this transform.
                    cellObject.transform.position = transform.position + new Vector3((x - motherGrid.X) * cellSize, (y - motherGrid.Y) * cellSize, 0);
                    O_SetCell cell = cellObject.AddComponent<O_SetCell>();
                    cell.Sprite = cellSprite;
                    cell.Color = HIDE_COLOR;
                    grid.Add(new GridPoint2(x, y), cell);
                }
            }
        }

        /// <summary>
        /// Sends every event this grid reacts to into OnEvent; until this runs, none of them arrive
        /// here.
        /// </summary>
        public void InitEventListener()
        {
            M_EventManager.Instance.AddListener(EVENT_TYPE.SET_FLOWER_GRID, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.UPGRADE_FLOWER, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.HEAL_FLOWER, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.MOVE_FLOWER, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.WHITE_FLOWER_UPGRADE, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.SELL_FLOWER, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.DESTROY_FLOWER_IN_SETS, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_WAVE, OnEvent);
            M_EventManager.Instance.AddListener(EVENT_TYPE.PICK_FLOWER, OnEvent);
        }

        /// <summary>
        /// The param type depends on the event: a GameObject for SET_FLOWER_GRID and
        /// DESTROY_FLOWER_IN_SETS, an O_Flower for WHITE_FLOWER_UPGRADE and SELL_FLOWER; any other
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
        {
            switch (eventType)
            {
                case EVENT_TYPE.SET_FLOWER_GRID:
                    OnSetFlowerGrid((GameObject)param);
                    break;
                case EVENT_TYPE.UPGRADE_FLOWER:
                    OnUpgradeFlower();
                    break;
                case EVENT_TYPE.HEAL_FLOWER:
                    if (selectFlower != null)
                        selectFlower.HealFlower();
                    break;
                case EVENT_TYPE.MOVE_FLOWER:
                    OnMoveFlower();
                    break;
                case EVENT_TYPE.WHITE_FLOWER_UPGRADE:
                    OnWhiteFlowerUpgrade((O_Flower)param);
                    break;
                case EVENT_TYPE.SELL_FLOWER:
                    // RemoveFlower only forgets the flower for occupancy and selection; the object
                    // itself is not destroyed here.
                    RemoveFlower((O_Flower)param);
                    break;
                case EVENT_TYPE.DESTROY_FLOWER_IN_SETS:
                    RemoveFlower(((GameObject)param).GetComponent<O_Flower>());
                    break;
                case EVENT_TYPE.INIT_WAVE:
                    OnInitWave();
                    break;
                // This class posts PICK_FLOWER as well (ClickPickFlower, OnInitWave); the sender
                // check keeps those posts from moving dropPosition.
                case EVENT_TYPE.PICK_FLOWER:
                    // 씨앗은 놓을 때 CREATE_FLOWER 바로 앞에 PICK_FLOWER 를 보낸다. 그때 씨앗은 놓인 화면 위치에 있다
                    if (sender is O_DragObject)
                        dropPosition = Camera.main.ScreenToWorldPoint(sender.transform.position);
                    break;
            }
        }

        #region 칸 터치

        public bool WorldToGrid(Vector3 position, out GridPoint2 point)
        {
            Vector3 local = position - transform.position;
            // Floor(v + 0.5) rounds to the nearest centre, also for negatives, where a plain int
            // cast would truncate toward zero: with cellSize 0.9 a local x of 1.3 gives
            // Floor(1.94) = 1, column 4, and -0.5 gives Floor(-0.06) = -1, column 2. Out-of-grid
            // points are still written to point, with false returned.
            point = new GridPoint2((int)Math.Floor(local.x / cellSize + 0.5f) + motherGrid.X, (int)Math.Floor(local.y / cellSize + 0.5f) + motherGrid.Y);
            return grid.ContainsKey(point);
        }

        // GridEventTrigger 가 부른다. 튜토리얼 중에는 튜토리얼이 직접 부른다
        public void OnClick(GridPoint2 point)
        {
            // While isTutorial is set player taps stop here.
            if (!isTutorial)
            {
                ClickGrid(point);
            }
        }

        /// <summary>
        /// The five Tutorial* methods all forward to ClickGrid unchanged; they differ from OnClick
        /// only in skipping the isTutorial check.
        /// </summary>
        public void TutorialCreate(GridPoint2 point)
        {
            ClickGrid(point);
        }

        public void TutorialCreateFirstWhite(GridPoint2 point)
        {
            ClickGrid(point);
        }

        public void TutorialCreateSecondWhite(GridPoint2 point)
        {
            ClickGrid(point);
        }

        public void TutorialUpgradeWhite(GridPoint2 point)
        {
            ClickGrid(point);
        }

        public void TutorialSelect(GridPoint2 point)
        {
            ClickGrid(point);
        }

        /// <summary>
        /// grid[point] throws KeyNotFoundException for a point outside the grid, so callers must
        /// pass a real cell.
        /// </summary>
        void ClickGrid(GridPoint2 point)
        {
            // Settable cells go to the current mode; in NONE the switch falls through to selection
            // below.
            if (grid[point].IsSettable)
            {
                switch (clickMode)
                {
                    case CLICK_MODE.PICK:
                        CreateFlower(point);
                        return;
                    case CLICK_MODE.WHITE_SECOND:
                        CreateWhiteFlowerSecond(point);
                        return;
                    case CLICK_MODE.MOVE:
                        MoveFlower(point);
                        return;
                    case CLICK_MODE.WHITE_UPGRADE:
                        UpgradeWhiteFlower(point);
                        return;
                }
            }

            // 라인꽃은 두 번째 끝을 기다린다
            if (clickMode == CLICK_MODE.WHITE_SECOND)
            {
                return;
            }

            // Tapping an empty, non-mother cell that is not highlighted changes nothing, so a pick
            // or move in progress keeps its highlights.
            O_Flower flower = FlowerAt(point);
            if (flower == null && point != motherGrid)
            {
                return;
            }

            // 다른 꽃이나 엄마꽃을 누르면 하던 일을 끝낸다
            if (clickMode == CLICK_MODE.PICK)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this, null);
            }
            // Clears every highlight and sets NONE, which also abandons a pending MOVE or
            // WHITE_UPGRADE. For example, in PICK mode an occupied cell is not highlighted, so
            // tapping it lands here, cancels the pick and selects that flower.
            ResetCells(false);

            if (flower != null)
            {
                SelectFlower(flower);
            }
            else
            {
                selectFlower = null;
                M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_MOTHER, this, null);
            }
        }

        void SelectFlower(O_Flower flower)
        {
            selectFlower = flower;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, flower.gameObject);
        }

        #endregion 칸 터치

        #region 생성

        /// <summary>
        /// kind is cast to CANNON_KIND without checking. Every free cell (inside the grid, not the
        /// mother, not covered by a flower) is highlighted.
        /// </summary>
        public void ClickPickFlower(int kind)
        {
            ResetCells(false);
            pickKind = (CANNON_KIND)kind;
            clickMode = CLICK_MODE.PICK;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.PICK_FLOWER, this, pickKind);

            foreach (var pair in grid)
            {
                if (IsFree(pair.Key, null))
                    pair.Value.SetState(true);
            }
            RefreshCells();
        }

        void CreateFlower(GridPoint2 point)
        {
            // Left set for a line flower until its first-end reply reaches OnSetFlowerGrid, which
            // clears it.
            hasPendingGrid = true;
            pendingGrid = point;

            if (pickKind == CANNON_KIND.LINE)
            {
                // 첫 끝: 같은 줄, CANNON_LINE_LEVEL[0] 칸 안의 빈 칸만 두 번째 끝이 될 수 있다
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST, this, CellPosition(point));
                // Must come before the mode change, since ResetCells sets NONE. With a length of
                // 2, a first end at (1, 4) marks only (2, 4) to the right, because (3, 4) is the
                // mother, and only (0, 4) to the left, because (-1, 4) is off the grid.
                ResetCells(false);
                clickMode = CLICK_MODE.WHITE_SECOND;
                int length = SettingVar.CANNON_LINE_LEVEL[0];
                MarkRay(point, 1, 0, length);
                MarkRay(point, -1, 0, length);
                MarkRay(point, 0, 1, length);
                MarkRay(point, 0, -1, length);
                RefreshCells();
            }
            else
            {
                // Cleared so that, if no SET_FLOWER_GRID reply comes during the post, an earlier
                // flower is not selected again; the pick then stays open.
                newFlower = null;
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER, this, CellPosition(point));
                // Cleared after the post so a later reply is placed by DropGrid, not into this
                // cell.
                hasPendingGrid = false;
                if (newFlower != null)
                    EndCreate(newFlower);
            }
        }

        void CreateWhiteFlowerSecond(GridPoint2 point)
        {
            // whiteFlower is read before FinishWhiteFlower clears it, and flower.grid is the first
            // end set by OnSetFlowerGrid; both need the first-end reply to have arrived, or flower
            // is null.
            O_Flower flower = whiteFlower;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_SECOND, this, CellPosition(point));
            FinishWhiteFlower(flower, flower.grid, point);
            EndCreate(flower);
        }

        // 심기가 끝나면 고르기를 끝내고 새 꽃을 선택한다
        void EndCreate(O_Flower flower)
        {
            ResetCells(false);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this, null);
            SelectFlower(flower);
        }

        void OnSetFlowerGrid(GameObject flowerObject)
        {
            O_Flower flower = flowerObject.GetComponent<O_Flower>();
            // Each new flower arrives here, whether tapped, dragged or loaded.
            GridPoint2 point = hasPendingGrid ? pendingGrid : DropGrid(flowerObject);
            hasPendingGrid = false;

            flower.grid = point;
            flowerList.Add(flower);
            newFlower = flower;

            // Only while OnInitWave loads a saved flower; level 0 keeps the sprites the flower was
            // made with.
            if (loadInfo != null)
            {
                flower.hp = loadInfo.hp;
                flower.lv = loadInfo.lv;
                if (flower.lv > 0)
                    flower.UpgradeFlower(FlowerSprite(flowerTopSprite, flower, flower.lv), FlowerSprite(flowerBottomSprite, flower, flower.lv), false);
            }

            if (flower.kind == CANNON_KIND.LINE)
            {
                // 두 번째 끝이 놓이면 게이지를 만든다
                SetWhiteGrid(flower, point, point);
                whiteFlower = flower;
                return;
            }

            M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_GAUGE, this, new FlowerObjectAndGrid(flowerObject, point, flower.hp));
        }

        // 씨앗을 끌어 심은 꽃: 떨어뜨린 곳에서 가장 가까운 빈 칸으로 옮긴다
        GridPoint2 DropGrid(GameObject flowerObject)
        {
            // Squared distances are compared, so no square root is needed; ties keep the first
            // cell met in dictionary order, and if no cell is free the flower goes to the mother
            // cell.
            GridPoint2 best = motherGrid;
            float bestDistance = float.MaxValue;

            foreach (var pair in grid)
            {
                Vector3 cellPosition = pair.Value.transform.position;
                float distance = (cellPosition.x - dropPosition.x) * (cellPosition.x - dropPosition.x) + (cellPosition.y - dropPosition.y) * (cellPosition.y - dropPosition.y);
                if (IsFree(pair.Key, null) && distance < bestDistance)
                {
                    best = pair.Key;
                    bestDistance = distance;
                }
            }

            Vector3 bestPosition = CellPosition(best);
            // Keeps the object's offset from the drop point: object (1.0, 2.0), drop (1.1, 2.1)
            // and cell (0.9, 1.8) give (0.8, 1.7); z comes from the cell.
            flowerObject.transform.position = new Vector3(flowerObject.transform.position.x - dropPosition.x + bestPosition.x, flowerObject.transform.position.y - dropPosition.y + bestPosition.y, bestPosition.z);

            // 고르던 꽃은 손가락으로 심을 때처럼 끝내고, 다른 일 중이면 심은 칸만 더 고를 수 없게 한다
            if (clickMode == CLICK_MODE.PICK)
            {
                ResetCells(false);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this, null);
            }
            else
            {
                // Other highlights stay valid, so only the now-taken cell is switched off.
                grid[best].SetState(false);
                RefreshCells();
            }
            return best;
        }

        // 라인꽃 완성: 두 끝, 사이 칸, 게이지
        void FinishWhiteFlower(O_Flower flower, GridPoint2 first, GridPoint2 second)
        {
            SetWhiteGrid(flower, first, second);
            whiteFlower = null;

            // flower.grid is the first end here, as SetWhiteGrid just set it.
            FlowerObjectAndGrid flowerAndGrid = new FlowerObjectAndGrid(flower.gameObject, flower.grid, flower.hp);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_GAUGE, this, flowerAndGrid);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flower.gameObject);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_ACTIVE, this, flowerAndGrid);
        }

        public void CancelWhiteFlower()
        {
            if (whiteFlower == null)
            {
                return;
            }

            O_Flower flower = whiteFlower;
            // RemoveFlower also clears whiteFlower, so a second call returns early.
            RemoveFlower(flower);
            flower.RemoveEventListener();
            Destroy(flower.gameObject);

            if (clickMode == CLICK_MODE.WHITE_SECOND)
            {
                ResetCells(false);
            }
        }

        void OnInitWave()
        {
            // 저장된 꽃을 다시 심는다
            if (isTutorial)
            {
                return;
            }

            // Each saved entry sets loadInfo so OnSetFlowerGrid restores its hp and lv; a line
            // entry without exactly two ends matches neither branch and is not restored.
            foreach (flowerInfo info in M_DataManager.Instance.dbData.flowerList)
            {
                loadInfo = info;
                hasPendingGrid = true;

                if (info.kind == CANNON_KIND.LINE && info.whiteFlowerEndGrid.Count == 2)
                {
                    pendingGrid = info.whiteFlowerEndGrid[0];
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST, this, CellPosition(pendingGrid));
                    // Read after the first-end post, which must have set whiteFlower through
                    // OnSetFlowerGrid.
                    O_Flower flower = whiteFlower;
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.LOAD_WHITE_FLOWER_SECOND, this, CellPosition(info.whiteFlowerEndGrid[1]));
                    FinishWhiteFlower(flower, info.whiteFlowerEndGrid[0], info.whiteFlowerEndGrid[1]);
                }
                else if (info.kind != CANNON_KIND.LINE)
                {
                    pendingGrid = info.grid;
                    // Sent with this as sender, so dropPosition is untouched, before the flower is
                    // loaded at pendingGrid.
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.PICK_FLOWER, this, info.kind);
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.LOAD_FLOWER, this, CellPosition(pendingGrid));
                }

                // Reset per entry so a missing reply cannot carry this cell or info into the next
                // entry.
                hasPendingGrid = false;
                loadInfo = null;
            }

            M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_LOAD_FLOWER, this, null);
        }

        #endregion 생성

        #region 선택된 꽃

        void OnUpgradeFlower()
        {
            if (selectFlower != null)
            {
                // Sprites for the next level are looked up here; an index past the array end gives
                // null.
                selectFlower.UpgradeFlower(FlowerSprite(flowerTopSprite, selectFlower, selectFlower.lv + 1), FlowerSprite(flowerBottomSprite, selectFlower, selectFlower.lv + 1), true);
            }
        }

        void OnMoveFlower()
        {
            if (selectFlower == null)
            {
                return;
            }

            // 꽃이 통째로 들어갈 수 있는 칸만 고를 수 있다
            ResetCells(false);
            clickMode = CLICK_MODE.MOVE;
            foreach (var pair in grid)
            {
                bool isSettable = IsFree(pair.Key, null);
                // A line is checked at every cell it would cover, ignoring its own cells so it may
                // overlap where it was: a line (1, 2)-(1, 4) tapped to (5, 0) needs (5, 0), (5, 1)
                // and (5, 2) free, and any cell off the grid rules the target out.
                if (selectFlower.kind == CANNON_KIND.LINE)
                {
                    isSettable = true;
                    foreach (GridPoint2 point in Line(pair.Key, MovedEnd(selectFlower, pair.Key)))
                    {
                        isSettable &= IsFree(point, selectFlower);
                    }
                }
                pair.Value.SetState(isSettable);
            }
            RefreshCells();
        }

        void MoveFlower(GridPoint2 point)
        {
            O_Flower flower = selectFlower;

            if (flower.kind != CANNON_KIND.LINE)
            {
                // The flower keeps its offset from its cell centre.
                Vector3 offset = flower.transform.position - CellPosition(flower.grid);
                flower.transform.position = CellPosition(point) + offset;
                flower.grid = point;
            }
            else
            {
                // 뿌리와 첫 끝을 옮기고, 두 번째 끝은 길이와 방향을 지켜 다시 놓는다
                GridPoint2 end = MovedEnd(flower, point);
                SetWhiteRoot(flower, point);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT, this, flower.gameObject);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_WHITE_FLOWER_SECOND, this, CellPosition(end));
                SetWhiteGrid(flower, point, end);
            }

            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAUGE, this, new FlowerObjectAndGrid(flower.gameObject, point, flower.hp));
            if (flower.kind == CANNON_KIND.LINE)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flower.gameObject);
            }
            ResetCells(false);
        }

        void OnWhiteFlowerUpgrade(O_Flower flower)
        {
            selectFlower = flower;
            // The flower is selected even at the top level, where the method returns without
            // changing mode or highlights.
            if (flower.lv + 1 >= SettingVar.CANNON_LINE_LEVEL.Length)
            {
                return;
            }

            // 양 끝 밖으로, 새 길이가 CANNON_LINE_LEVEL[lv + 1] 이하인 빈 칸
            ResetCells(false);
            clickMode = CLICK_MODE.WHITE_UPGRADE;
            GridPoint2 first = flower.whiteFlowerEndGrid[0];
            GridPoint2 second = flower.whiteFlowerEndGrid[1];
            int dx = Math.Sign(second.X - first.X);
            int dy = Math.Sign(second.Y - first.Y);
            // Steps the line may still grow: ends (1, 2) and (1, 4) are 2 apart, so with a
            // next-level length of 4, extra is 2 and (1, 5), (1, 6), (1, 1) and (1, 0) may be
            // marked. An extra of 0 or less marks nothing.
            int extra = SettingVar.CANNON_LINE_LEVEL[flower.lv + 1] - Distance(first, second);
            MarkRay(second, dx, dy, extra);
            MarkRay(first, -dx, -dy, extra);
            RefreshCells();
        }

        void UpgradeWhiteFlower(GridPoint2 point)
        {
            O_Flower flower = selectFlower;
            GridPoint2 first = flower.whiteFlowerEndGrid[0];
            GridPoint2 second = flower.whiteFlowerEndGrid[1];
            // 먼 끝을 뿌리로 두고, 누른 칸까지 늘린다
            GridPoint2 far = Distance(point, first) > Distance(point, second) ? first : second;

            SetWhiteRoot(flower, far);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT, this, flower.gameObject);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_WHITE_FLOWER_SECOND, this, CellPosition(point));
            flower.UpgradeFlower(FlowerSprite(flowerTopSprite, flower, flower.lv + 1), FlowerSprite(flowerBottomSprite, flower, flower.lv + 1), true);
            SetWhiteGrid(flower, far, point);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_WATER_TEXT, this, null);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flower.gameObject);
            ResetCells(false);
        }

        /// <summary>
        /// Freed cells are not newly highlighted; RefreshCells only recolours the states cells
        /// already have.
        /// </summary>
        void RemoveFlower(O_Flower flower)
        {
            flowerList.Remove(flower);
            if (selectFlower == flower)
                selectFlower = null;
            if (whiteFlower == flower)
                whiteFlower = null;
            RefreshCells();
        }

        #endregion 선택된 꽃

        #region 칸 표시

        public GameObject GridToGameObject(GridPoint2 point)
        {
            return grid[point].gameObject;
        }

        public void ClickActiveGrid(bool isActive)
        {
            // Expects a GridEventTrigger on this same object.
            GetComponent<GridEventTrigger>().isPossibleClick = isActive;
            GridAlphaControl(isActive);
        }

        public void GridAlphaControl(bool isShow)
        {
            isGridShow = isShow;
            RefreshCells();
        }

        public void ResetSettable(bool isSettable)
        {
            // Drops a half-made line flower first, then gives every cell, including the mother and
            // occupied ones, the same state and sets NONE.
            CancelWhiteFlower();
            ResetCells(isSettable);
        }

        public void SelectGridAlphaControl(GridPoint2 point)
        {
            // Clears the previous selection colour; for a flower every cell it covers is painted,
            // a line's whole length.
            RefreshCells();
            O_Flower flower = FlowerAt(point);
            if (flower == null)
            {
                grid[point].Color = SELECT_COLOR;
                return;
            }
            foreach (GridPoint2 flowerGrid in GridsOf(flower))
            {
                grid[flowerGrid].Color = SELECT_COLOR;
            }
        }

        public void SelectMotherGridAlphaControl()
        {
            RefreshCells();
            grid[motherGrid].Color = SELECT_COLOR;
        }

        public void FlowerObjectLayerInit()
        {
            foreach (O_Flower flower in flowerList)
            {
                if (flower != null)
                    SetLayer(flower.gameObject, SettingVar.GENERAL_FLOWER_LAYER);
            }
        }

        public void FlowerObjectLayerSelect(GameObject flowerObject)
        {
            SetLayer(flowerObject, SettingVar.SELECT_FLOWER_LAYER);
        }

        /// <summary>
        /// Only the root and its direct children are set; deeper children keep their order.
        /// </summary>
        void SetLayer(GameObject flowerObject, int order)
        {
            SpriteRenderer sprite = flowerObject.GetComponent<SpriteRenderer>();
            if (sprite != null)
                sprite.sortingOrder = order;
            for (int i = 0; i < flowerObject.transform.childCount; i++)
            {
                sprite = flowerObject.transform.GetChild(i).GetComponent<SpriteRenderer>();
                if (sprite != null)
                    sprite.sortingOrder = order;
            }
        }

        void ResetCells(bool isSettable)
        {
            clickMode = CLICK_MODE.NONE;
            foreach (O_SetCell cell in grid.Values)
            {
                cell.SetState(isSettable);
            }
            RefreshCells();
        }

        void RefreshCells()
        {
            foreach (O_SetCell cell in grid.Values)
            {
                cell.Color = !isGridShow ? HIDE_COLOR : (cell.IsSettable ? SETTABLE_COLOR : GRID_COLOR);
            }
        }

        // start 에서 (dx, dy) 방향으로 count 칸까지, 막히기 전의 빈 칸을 고를 수 있게 한다
        void MarkRay(GridPoint2 start, int dx, int dy, int count)
        {
            // A count of 0 or less marks nothing, and stopping at the first non-free cell keeps a
            // ray from jumping over a flower or the mother.
            for (int i = 1; i <= count; i++)
            {
                GridPoint2 point = new GridPoint2(start.X + dx * i, start.Y + dy * i);
                if (!IsFree(point, null))
                    break;
                grid[point].SetState(true);
            }
        }

        #endregion 칸 표시

        #region 격자 계산

        Vector3 CellPosition(GridPoint2 point)
        {
            return grid[point].transform.position;
        }

        bool IsFree(GridPoint2 point, O_Flower ignoreFlower)
        {
            if (!grid.ContainsKey(point) || point == motherGrid)
                return false;
            O_Flower flower = FlowerAt(point);
            // ignoreFlower lets a flower's own cells count as free when it is being moved.
            return flower == null || flower == ignoreFlower;
        }

        O_Flower FlowerAt(GridPoint2 point)
        {
            foreach (O_Flower flower in flowerList)
            {
                // First match wins; each flower's cells are searched in list order.
                if (flower != null && GridsOf(flower).Contains(point))
                    return flower;
            }
            return null;
        }

        List<GridPoint2> GridsOf(O_Flower flower)
        {
            // The stored list itself is returned for a line, so callers must not change it; other
            // flowers get a new one-cell list.
            if (flower.kind == CANNON_KIND.LINE)
                return flower.whiteFlowerGrid;
            return new List<GridPoint2> { flower.grid };
        }

        // 라인꽃의 두 끝과 그 사이 칸을 적는다
        void SetWhiteGrid(O_Flower flower, GridPoint2 first, GridPoint2 second)
        {
            flower.grid = first;
            flower.whiteFlowerEndGrid = new List<GridPoint2> { first, second };
            flower.whiteFlowerGrid = Line(first, second);
            // True when both ends share a row, including a one-cell line whose ends are the same
            // cell.
            flower.isWidth = first.Y == second.Y;
        }

        // 라인꽃 뿌리(첫 끝)를 칸에 놓는다. 두 번째 끝은 O_Creator 가 놓는다
        void SetWhiteRoot(O_Flower flower, GridPoint2 point)
        {
            Vector3 position = CellPosition(point);
            flower.transform.position = position;
            // Needs at least two children and a LineRenderer on the flower; line point 0 gets z 0.
            flower.transform.GetChild(0).position = position;
            flower.transform.GetChild(0).rotation = Quaternion.identity;
            flower.transform.GetChild(1).rotation = Quaternion.identity;
            flower.GetComponent<LineRenderer>().SetPosition(0, new Vector3(position.x, position.y, 0));
        }

        GridPoint2 MovedEnd(O_Flower flower, GridPoint2 point)
        {
            GridPoint2 first = flower.whiteFlowerEndGrid[0];
            GridPoint2 second = flower.whiteFlowerEndGrid[1];
            // Keeps the vector between ends: ends (1, 2) and (1, 4) moved to (5, 0) give (5, 2).
            return new GridPoint2(point.X + second.X - first.X, point.Y + second.Y - first.Y);
        }

        List<GridPoint2> Line(GridPoint2 first, GridPoint2 second)
        {
            List<GridPoint2> points = new List<GridPoint2>();
            int dx = Math.Sign(second.X - first.X);
            int dy = Math.Sign(second.Y - first.Y);
            // Both ends are included, Distance + 1 cells: (1, 2)-(1, 4) gives (1, 2), (1, 3), (1,
            // 4), and equal ends give one cell.
            for (int i = 0; i <= Distance(first, second); i++)
            {
                points.Add(new GridPoint2(first.X + dx * i, first.Y + dy * i));
            }
            return points;
        }

        int Distance(GridPoint2 a, GridPoint2 b)
        {
            // For ends in one row or column this is the step count between them.
            return Math.Max(Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        }

        Sprite FlowerSprite(Sprite[] sprites, O_Flower flower, int lv)
        {
            int index = (int)flower.kind * LEVEL_COUNT + lv;
            return index < sprites.Length ? sprites[index] : null;
        }

        #endregion 격자 계산
    }
}
