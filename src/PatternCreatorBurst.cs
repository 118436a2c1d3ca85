/*
 * Fires rings of nbBullets bullets spread evenly over 360 degrees, waiting timer seconds between
 * rings. TurnOn schedules the coroutine after delay, and TurnOff cancels both the pending start
 * and a running loop. The whole ring is turned by rotSpawner and, when focusPlayer is set, first
 * aimed at the nearest player in the horizontal plane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatternCreatorBurst : PatternCreator
{
    [Tooltip("The rotation of the spawner over the time since the start of its pattern.")]
    public AnimationCurve rotSpawner;

    [Tooltip("The number of bullets instantiated every time around the source.")]
    public int nbBullets;

    [Tooltip("Wether the source should rotate to shoot towards the player (true), or keep shooting forward constantly.")]
    public bool focusPlayer;

    void Start()
    {

    }

    public override void TurnOn()
    {
        patternGoing = true;
        Invoke("StartBulletCoroutine", delay);
        // startTime points to when the first ring will fire, so the curves read from 0 then.
        startTime = Time.time + delay;
    }

    public override void TurnOff()
    {
        patternGoing = false;
        // A pending start and the running coroutine stop at once, so a later TurnOn runs the only
        // volley loop.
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
        while (patternGoing)
        {
			if (focusPlayer) this.transform.LookAt(new Vector3(GameManager.GetInstance().nearestPlayer.position.x, this.transform.position.y, GameManager.GetInstance().nearestPlayer.position.z));
            float ray = rotSpawner.Evaluate(Time.time - startTime);
            for (int i = 0; i < nbBullets; i++)
            {
                // The ring step is 360/nbBullets, so 4 bullets go at 0, 90, 180 and 270 degrees
                // past ray. With 0 bullets the loop never runs.
                Create(this.transform.position, this.transform.rotation * Quaternion.Euler(new Vector3(0, ray, 0)) * Quaternion.Euler((new Vector3(0, 360f / nbBullets, 0)) * i), spdOvrLifetime, rotOvrLifetime);
            }
            float timerB = timer.Evaluate(Time.time - startTime);
            yield return new WaitForSeconds(timerB);
        }
    }
}
