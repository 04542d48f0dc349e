// Stand-in for the grid library's TileCell: the MonoBehaviour base of a grid cell (the game's
// O_SetCell adds its own colour, sprite and state).
using UnityEngine;

namespace Gamelogic.Grids2
{
    public class TileCell : MonoBehaviour
    {
    }
}
