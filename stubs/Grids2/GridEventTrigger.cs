// Stand-in for the grid library's GridEventTrigger: while isPossibleClick, a tap on a cell of the
// grid on this object is reported to its O_Sets with the cell's GridPoint2.
using UnityEngine;

namespace Gamelogic.Grids2
{
    public class GridEventTrigger : MonoBehaviour
    {
        public bool isPossibleClick;

        void Update()
        {
            if (!isPossibleClick || !Input.GetMouseButtonDown(0) || Camera.main == null)
            {
                return;
            }

            O_Sets sets = GetComponent<O_Sets>();
            GridPoint2 point;
            if (sets != null && sets.WorldToGrid(Camera.main.ScreenToWorldPoint(Input.mousePosition), out point))
            {
                sets.OnClick(point);
            }
        }
    }
}
