/*
 * Swings the object around its z axis forever: Move1 rocks it to move1Angle and back after a
 * random delay, Move2 turns to move2Angle, Move3 to -move1Angle, then Move1 starts again.
 */
using UnityEngine;
using DG.Tweening;

public class O_TitleFlower : MonoBehaviour
{
    public float move1Angle;
    public float move2Angle;
    void Start()
    {
        Move1();
    }

    void Move1()
    {
        transform.DORotate(new Vector3(0, 0, move1Angle), 2.0f, RotateMode.Fast).SetDelay (Random.Range(0.1f, 0.4f))
        .SetLoops (4, LoopType.Yoyo).OnComplete(() => {
            Move2();
        });
    }
    void Move2()
    {
        transform.DORotate(new Vector3(0, 0, move2Angle), 4.0f, RotateMode.Fast).OnComplete(() => {
            Move3();
        });
    }
    void Move3()
    {
        transform.DORotate(new Vector3(0, 0, -move1Angle), 3.0f, RotateMode.Fast).OnComplete(() => {
            Move1();
        });
    }
}
