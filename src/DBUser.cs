/*
 * Persistent user settings and one-time flags. M_DataManager rewrites the whole object to
 * playerUser.dat after each change; the six completion flags match indices 0 to 5 in
 * OnUpdateIsCompleteFlower.
 */
using UnityEngine;

[System.Serializable]
public class DBUser {
    // common
    public bool isSeenAds = false;
    public bool isHaveData = false;
    public bool isBGMMute = false;
    public bool isEffectMute = false;
    public bool isFirst = true;
    public int bestScore = 0;

    // norAds
    public bool isBuyNoAds = false;

    // flowerComplete
    public bool isCompletePurpleFlower = false;
    public bool isCompleteBlueFlower = false;
    public bool isCompleteGreenFlower = false;
    public bool isCompleteYellowFlower = false;
    public bool isCompletePinkFlower = false;
    public bool isCompleteWhiteFlower = false;
}
