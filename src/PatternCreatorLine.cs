/*
 * Fires fans of numberBullets bullets spread over maxRay degrees around the spawner's forward,
 * waiting timer seconds between fans. Turning on and off, the rotSpawner turn and the player aim
 * work as in the ring emitter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatternCreatorLine : PatternCreator
{
    [Tooltip("The rotation of the spawner over the time since the start of its pattern.")]
    public AnimationCurve rotSpawner;

    [Tooltip("The angle in degrees over which instantiating the bullets.")]
    public float maxRay;

    [Tooltip("Wether the source should rotate to shoot towards the player (true), or keep shooting forward constantly.")]
    public bool focusPlayer;

    [Tooltip("The number of bullets instantiated every time along the radius specified above.")]
    public int numberBullets;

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
        while (patternGoing)
        {
			if (focusPlayer) this.transform.LookAt(new Vector3(GameManager.GetInstance().nearestPlayer.position.x, this.transform.position.y, GameManager.GetInstance().nearestPlayer.position.z));
            // The fan is aimed first and then turned by rotSpawner; both are read once per volley.
            float ray = rotSpawner.Evaluate(Time.time - startTime);
            for (int i = 0; i < numberBullets; i++)
            {
                // Each bullet sits in the middle of its own slice: maxRay 90 and 3 bullets give
                // -30, 0 and 30 degrees, never the edges themselves.
                Create(this.transform.position, this.transform.rotation * Quaternion.Euler(new Vector3(0, ray, 0)) * Quaternion.Euler(new Vector3(0, -maxRay/2+maxRay/numberBullets*(i+0.5f), 0)), spdOvrLifetime, rotOvrLifetime);
            }
            float timerB = timer.Evaluate(Time.time - startTime);
            yield return new WaitForSeconds(timerB);
        }
    }
}
