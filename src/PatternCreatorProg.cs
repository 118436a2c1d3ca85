/*
 * Fires one bullet per tick in a spiral. Each angle step read from iterRay is added to a running
 * total kept in pile, and timer sets the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatternCreatorProg : PatternCreator
{
    void Start()
    {

    }

    public override void TurnOn()
    {
        patternGoing = true;
        Invoke("StartBulletCoroutine", delay);
        startTime = Time.time + delay;
    }

    public override void TurnOff()
    {
        patternGoing = false;
        CancelInvoke();
        StopAllCoroutines();
        startTime = float.NaN;
    }

    void StartBulletCoroutine()
    {
        StartCoroutine(Pattern());
    }

    public override IEnumerator Pattern()
    {
        float pile = 0;
        while (patternGoing)
        {
            float rayon = iterRay.Evaluate(Time.time - startTime);
            // With a constant step of 10, shots go at 10, 20 and 30 degrees. pile is local, so a
            // new TurnOn restarts the spiral from 0.
            obj = Create(this.transform.position, this.transform.rotation * Quaternion.Euler(new Vector3(0, pile+rayon, 0)), spdOvrLifetime, rotOvrLifetime);
            pile += rayon;
            float timerB = timer.Evaluate(Time.time - startTime);
            yield return new WaitForSeconds(timerB);
        }
    }
}
