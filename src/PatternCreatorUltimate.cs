/*
 * Fires numberOfRays evenly spaced bullets per tick and turns the whole star by an accumulated
 * iterRay angle, combining the ring and spiral emitters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatternCreatorUltimate : PatternCreator
{
    [Tooltip("The number of bullets instantiated every time around the source.")]
    public int numberOfRays;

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
			for(int i = 0; i < numberOfRays; i++){
				// With 3 rays and a step of 20, the first volley goes at 20, 140 and 260 degrees
				// and the next at 40, 160 and 280. obj ends up holding the last bullet created.
				obj = Create(this.transform.position, this.transform.rotation * Quaternion.Euler(new Vector3(0, pile+rayon, 0)) * Quaternion.Euler(new Vector3(0, i*(360f/numberOfRays), 0)), spdOvrLifetime, rotOvrLifetime);
			}
            pile += rayon;
            float timerB = timer.Evaluate(Time.time - startTime);
            yield return new WaitForSeconds(timerB);
        }
    }
}
