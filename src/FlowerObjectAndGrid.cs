/*
 * Pairs a flower's scene object with its grid cell and hit points; as a struct, edits to a copy
 * stay local.
 */
using Gamelogic.Grids2;
using UnityEngine;

public struct FlowerObjectAndGrid
{
    public GameObject flowerObject;
    public GridPoint2 grid;

    public int hp;

    public FlowerObjectAndGrid(GameObject tmpFlowerObject, GridPoint2 tmpGrid, int tmpHp)
    {
        flowerObject = tmpFlowerObject;
        grid = tmpGrid;
        hp = tmpHp;
    }
}
