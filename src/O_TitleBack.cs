/*
 * Makes the sprite flicker forever by chaining DOTween fades through OnComplete callbacks. Each
 * cycle dips alpha to 0.95 and restores it to 1 three times, waiting 4, 1.6 and 0.3 seconds before
 * the dips; Play6 hands back to Play1, so the loop never ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class O_TitleBack : MonoBehaviour
{
    
    void Start()
    {
        Play1();
    }

   void Play1()
    {
        //DOTween 处理
        GetComponent<SpriteRenderer>().DOFade(0.95f, 0.05f).SetDelay(4).OnComplete(() => {
            Play2();
        });
    }

    void Play2()
    {
        GetComponent<SpriteRenderer>().DOFade(1f, 0.05f).OnComplete(() => {
            Play3();
        });
    }

    void Play3()
    {
        //DOTween 处理
        GetComponent<SpriteRenderer>().DOFade(0.95f, 0.05f).SetDelay(1.6f).OnComplete(() => {
            Play4();
        });
    }

    void Play4()
    {
        //DOTween 处理
        GetComponent<SpriteRenderer>().DOFade(1f, 0.05f).OnComplete(() => {
            Play5();
        });
    }

    void Play5()
    {
        //DOTween 处理
        GetComponent<SpriteRenderer>().DOFade(0.95f, 0.05f).SetDelay(0.3f).OnComplete(() => {
            Play6();
        });
    }

    void Play6()
    {
        //DOTween 处理
        GetComponent<SpriteRenderer>().DOFade(1f, 0.05f).OnComplete(() => {
            // One cycle lasts 6.2 seconds: 5.9 seconds of delays plus six 0.05-second fades.
            Play1();
        });
    }
}
