/*
 * Flickers the UI Image in the same endless pattern as O_TitleBack but dips alpha to 0.7. Each
 * step is a 0.05-second DOFade whose OnComplete starts the next, with pauses of 4, 1.6 and 0.3
 * seconds before the three dips.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class O_TitleName : MonoBehaviour
{
    
    void Start()
    {
        Play1();
    }

    void Play1()
    {
        //DOTween 处理
        GetComponent<Image>().DOFade(0.7f, 0.05f).SetDelay(4).OnComplete(() => {
            Play2();
        });
    }

    void Play2()
    {
        GetComponent<Image>().DOFade(1f, 0.05f).OnComplete(() => {
            Play3();
        });
    }

    void Play3()
    {
        //DOTween 处理
        GetComponent<Image>().DOFade(0.7f, 0.05f).SetDelay(1.6f).OnComplete(() => {
            Play4();
        });
    }

    void Play4()
    {
        //DOTween 处理
        GetComponent<Image>().DOFade(1f, 0.05f).OnComplete(() => {
            Play5();
        });
    }

    void Play5()
    {
        //DOTween 处理
        GetComponent<Image>().DOFade(0.7f, 0.05f).SetDelay(0.3f).OnComplete(() => {
            Play6();
        });
    }

    void Play6()
    {
        //DOTween 处理
        GetComponent<Image>().DOFade(1f, 0.05f).OnComplete(() => {
            // Returning to Play1 makes the flicker repeat indefinitely.
            Play1();
        });
    }
}
