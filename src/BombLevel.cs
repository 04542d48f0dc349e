using UnityEngine;

// 폭탄이 나왔을떄, 시작 레벨을 바인딩 시키기 위한 struct 모음
public struct BombLevel
{
    public int lv;
    public Vector3 position;

    /// <summary>
    /// Pairs a starting level with a bomb's position.
    /// </summary>
    public BombLevel(int tmpLv, Vector3 tmpPosition)
    {
        lv = tmpLv;
        position = tmpPosition;
    }
}
