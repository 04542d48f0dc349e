/*
 * Keeps one scene-wide holder of the game's audio sources, reached through the static Instance
 * once Awake has run. The first component to wake claims the static slot, and any later one
 * removes itself. BGMPlayControl starts or stops the music source. MuteControl sets mute on either
 * the music or the whole group of effect sources. Muting leaves a source playing silently, so
 * unmuting resumes it where it would have been.
 */
using UnityEngine;

public class M_SoundManager : MonoBehaviour
{
    [Header("==== Audio ====")]
    public AudioSource BGM;

    public AudioSource click;
    public AudioSource click2;

    public AudioSource bugHit;
    public AudioSource bugKill;

    public AudioSource flowerHeal;
    public AudioSource flowerUpgrade;
    public AudioSource flowerCreate;
    public AudioSource flowerThrow;
    public AudioSource flowerDie;

    public AudioSource breakSound;

    public AudioSource gameOver;

    private static M_SoundManager instance = null;

    /// <summary>
    /// Returns null until some component's Awake has run; the setter discards any value, so only
    /// Awake fills the slot.
    /// </summary>
    public static M_SoundManager Instance
    {
        get
        {
            return instance;
        }
        set
        {
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // DestroyImmediate on this removes only the duplicate component, leaving its
            // GameObject and other components in place.
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// BGM의 재생을 컨트롤하는 함수
    /// </summary>
    public void BGMPlayControl(bool isPlay)
    {
        if (isPlay)
        {
            BGM.Play();
        }
        else if (!isPlay)
        {
            BGM.Stop();
        }
    }

    /// <summary>
    /// 음소거를 컨트롤 하는 함수
    /// </summary>
    public void MuteControl(bool isBgm, bool isMute)
    {
        // isBgm picks the group: true touches only BGM, false touches the eleven effect sources,
        // so MuteControl(false, true) silences effects while the music stays audible.
        if (isMute)
        {
            if (isBgm)
            {
                BGM.mute = true;
            }
            if (!isBgm)
            {
                click.mute = true;
                click2.mute = true;
                bugHit.mute = true;
                bugKill.mute = true;
                flowerHeal.mute = true;
                flowerUpgrade.mute = true;
                flowerCreate.mute = true;
                flowerThrow.mute = true;
                flowerDie.mute = true;
                breakSound.mute = true;
                gameOver.mute = true;
            }
        }
        else if (!isMute)
        {
            if (isBgm)
            {
                BGM.mute = false;
            }
            if (!isBgm)
            {
                click.mute = false;
                click2.mute = false;
                bugHit.mute = false;
                bugKill.mute = false;
                flowerHeal.mute = false;
                flowerUpgrade.mute = false;
                flowerCreate.mute = false;
                flowerThrow.mute = false;
                flowerDie.mute = false;
                breakSound.mute = false;
                gameOver.mute = false;
            }
        }
    }
}
