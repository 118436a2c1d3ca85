/*
 * Holds one loop of the run: a first pattern that lasts until its triggers are reached, then a
 * second pattern whose timer counts down while it plays. A final loop instead goes through
 * finalPatterns, each with its own entry in finalTimers. GameManager drives it through StartLoop,
 * NextPattern, StopLoop and the trigger methods and watches the timers, while this class calls
 * back to set the trigger count and refresh the HUD.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopManager : MonoBehaviour
{
    [Tooltip("The first pattern of the loop, through which you have to disable the shields.")]
    public PatternManager pattern;
    [Tooltip("The second pattern of the loop, where you have to stay alive for a set amount of time.")]
    public PatternManager endPattern;
    [Tooltip("The time you have to survive on the second pattern.")]
    public float timer;
    public bool endPatt;
    public bool timerStop;

    public TriggerZone[] triggers;

    public bool finalLoop;
    public List<PatternManager> finalPatterns;
    public List<float> finalTimers;
    [HideInInspector]
    public int finalCurrPattern;

    void Start()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        // Time counts only in the second pattern, and timerStop freezes it after game over.
        if (endPatt == true && !timerStop)
        {
            timer -= Time.deltaTime;
        }
        if (endPatt == true && finalLoop == true)
        {
            // Only the entry for the current final pattern counts down.
            finalTimers[finalCurrPattern] -= Time.deltaTime;
        }
    }

    public void StartLoop()
    {
        // Tells GameManager how many triggers finish the first pattern.
        GameManager.GetInstance().numOfTriggers = triggers.Length;
        if (GameManager.skipFirstPattern)
        {
            // When GameManager asks to skip the first pattern, the loop goes straight to the
            // second one.
            NextPattern();
        }
        else
        {
            endPatt = false;
            pattern.gameObject.SetActive(true);
            pattern.StartPattern();
            GameManager.GetInstance().UpdateUI();
        }
    }

    public void NextPattern()
    {
        endPatt = true;
        pattern.gameObject.SetActive(false);
        pattern.StopPattern();
        GameManager.GetInstance().UpdateUI();
        if (finalLoop)
        {
            // Two seconds pass between the first pattern stopping and the next one starting.
            Invoke("StartPatternLoop", 2f);
        }
        else
        {
            Invoke("StartNextPattern", 2f);
        }
    }

    public void StartPatternLoop()
    {
        // The previous final pattern is stopped before the next one starts, except for the first
        // one.
        if (finalCurrPattern != 0)
        {
            finalPatterns[finalCurrPattern - 1].gameObject.SetActive(false);
            finalPatterns[finalCurrPattern - 1].StopPattern();
        }
        finalPatterns[finalCurrPattern].gameObject.SetActive(true);
        finalPatterns[finalCurrPattern].StartPattern();
    }

    void StartNextPattern()
    {
        endPattern.gameObject.SetActive(true);
        endPattern.StartPattern();
    }

    public void StopLoop()
    {
        endPattern.gameObject.SetActive(false);
        endPattern.StopPattern();
        this.gameObject.SetActive(false);
    }

    public void DisableTriggers()
    {
        foreach (var trigger in triggers)
        {
            trigger.Disable();
        }
    }

    public void EnableTriggers()
    {
        foreach (var trigger in triggers)
        {
            trigger.gameObject.SetActive(true);
        }

        // Triggers become visible at once but only unlock after four seconds.
        Invoke("EnableTriggersDelay", 4f);
    }

    void EnableTriggersDelay()
    {
        foreach (var trigger in triggers)
        {
            trigger.locked = false;
        }
    }

    public void TriggerOnDeath(int playerNbr)
    {
        foreach (var trigger in triggers)
        {
            // playerNbr is one-based, like in GameManager.RemoveHealth.
            trigger.playerIn[playerNbr - 1] = false;
        }
    }
}
