/*
 * Damages the flower on the same object every WHITE_FLOWER_DAMAGE_DELAY seconds while at least one
 * Enemy-tagged collider is inside its trigger. `bugList` tracks those enemies. Trigger enter adds
 * to it; trigger exit, KILL_BUG and DESTROY_BUG remove from it, and WAVE_CLEAR empties it. One
 * DamageCor runs at a time, guarded by `isDoing`. It first waits `timer`, then hits and waits a
 * full delay for as long as the list is non-empty. Pausing stops the coroutine and saves the time
 * still owed as `timer`, and unpausing starts the coroutine again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static ZennoVia.EnumList;
using ZennoVia;
using System;

public class O_WhiteFlowerDamage : MonoBehaviour, IEventListener
{
    int bugCount;
    List<GameObject> bugList = new List<GameObject>();
    Coroutine damageCor;
    bool isDoing;
    /// <summary>
    /// Seconds since the last hit; DamageCor resets it and Update counts it up until it passes the
    /// delay.
    /// </summary>
    float tmpTimer;
    /// <summary>
    /// Initial wait for the next DamageCor; it starts at 0, so the first enemy to enter causes an
    /// immediate hit.
    /// </summary>
    float timer;
    // Use this for initialization

    private void Start()
    {
        InitEventListener();
    }

    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.DESTROY_BUG, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.KILL_BUG, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.WAVE_CLEAR, OnEvent);
    }

    /// <summary>
    /// Undoes the four subscriptions made in InitEventListener.
    /// </summary>
    public void RemoveEventListener()
    {
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.DESTROY_BUG, OnEvent);
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.KILL_BUG, OnEvent);
        M_EventManager.Instance.RemoveListener(EVENT_TYPE.WAVE_CLEAR, OnEvent);
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, System.Object param = null)
    {
        switch (eventType)
        {    
            case EVENT_TYPE.PAUSE:
                OnPause((bool)param);
                break;
            case EVENT_TYPE.KILL_BUG:
                OnKillBug((GameObject)param);
                break;
            case EVENT_TYPE.DESTROY_BUG:
                OnDestroyBug((GameObject)param);
                break;
            case EVENT_TYPE.WAVE_CLEAR:
                OnWaveClear();
                break;
        }
    }

    /// <summary>
    /// With the 7 second delay, a pause 3 seconds after a hit leaves tmpTimer at 3 and timer at 4,
    /// so after unpausing the next hit comes 4 seconds later. Unpausing starts a new coroutine even
    /// when the list is empty; it then waits, skips the loop and clears isDoing.
    /// </summary>
    void OnPause(bool param)
    {
        if(param)
        {
            timer = SettingVar.WHITE_FLOWER_DAMAGE_DELAY - tmpTimer;
            if (damageCor != null)
            {
                StopCoroutine(damageCor);
            }
        }
        else
        {
            damageCor = StartCoroutine(DamageCor());
            isDoing = true;
        }
    }

    void OnKillBug(GameObject param)
    {
        if (bugList.Contains(param))
        {
            bugList.Remove(param);
        }
    }

    void OnDestroyBug(GameObject param)
    {
        if (bugList.Contains(param))
        {
            bugList.Remove(param);
        }
    }

    void Update()
    {
        // Counting stops just past the delay, so a pause taken long after the last hit yields a
        // timer of zero or slightly below.
        if(tmpTimer <= SettingVar.WHITE_FLOWER_DAMAGE_DELAY)
        {
            tmpTimer += Time.deltaTime;
        }
    }


    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.gameObject.CompareTag("Enemy"))
        {
            bugList.Add(col.gameObject);
            // No coroutine is started while paused; the unpause handler starts one instead.
            if(!isDoing && !M_GameManager.Instance.isPause)
            {
                damageCor = StartCoroutine(DamageCor());
                isDoing = true;
            }
    
        }
    }

    void OnWaveClear()
    {
        bugList.Clear();
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("Enemy"))
        {
            bugList.Remove(col.gameObject);
        }
    }

    /// <summary>
    /// The list is checked only between waits, so an enemy that enters and leaves during a wait
    /// causes no hit, while one still present at the check is hit at once.
    /// </summary>
    public IEnumerator DamageCor()
    {
        yield return new WaitForSeconds(timer);

        while (bugList.Count > 0)
        {
            tmpTimer = 0;
            gameObject.GetComponent<O_Flower>().HitFlower();
            yield return new WaitForSeconds(SettingVar.WHITE_FLOWER_DAMAGE_DELAY);
        }
        // The cycle ended a full delay after its last hit: the next one hits at once.
        timer = 0;
        isDoing = false;
    }
}
