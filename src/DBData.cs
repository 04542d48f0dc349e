/*
 * Serializable snapshot of an in-progress run: water, wave, six-slot per-kind counters, placed
 * flowers and mother HP. M_DataManager writes and reads it with BinaryFormatter.
 */
using System.Collections.Generic;
using UnityEngine;
using Gamelogic.Grids2;

[System.Serializable]
public class DBData {
    public int water = SettingVar.FIRST_WATER;
    public int wave = 1;
    /// <summary>
    /// Both arrays hold six entries, one per flower kind index 0 to 5.
    /// </summary>
    public int[] flowerCreateCount = new int[6];
    public int[] flowerUpgradeWater = new int[] { 50, 50, 50, 50, 50, 50 };
    public List<flowerInfo> flowerList = new List<flowerInfo>();
    public int motherHp = SettingVar.FIRST_MOTHER_HP;
}

[System.Serializable]
public class flowerInfo {
    public GridPoint2 grid;
    public int hp;
    public int lv;
    public ZennoVia.EnumList.CANNON_KIND kind;
    public List<GridPoint2> whiteFlowerEndGrid = new List<GridPoint2>();
}
