/*
 * Fires fans of lasers on a timed loop. TurnOn delays the coroutine by delay and sets startTime to
 * that same moment, so rotSpawner and timer are read against the time since firing began. TurnOff
 * cancels both a pending start and a running loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserCreator : PatternCreator
{
	[Tooltip("The rotation of the spawner over the time since the start of its pattern.")]
	public AnimationCurve rotSpawner;
	[Tooltip("The angle in degrees over which instantiating the lasers.")]
	public float maxRay;
	[Tooltip("Wether the source should rotate to shoot towards the player (true), or keep shooting forward constantly.")]
	public bool focusPlayer;
	[Tooltip("The number of lasers instantiated every time along the radius specified above.")]
	public int numberBullets;
	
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
	
	private void StartBulletCoroutine()
	{
		StartCoroutine(Pattern());
	}
	
	public override IEnumerator Pattern()
	{
		while(patternGoing)
		{
			if(focusPlayer)
				transform.LookAt(new Vector3(GameManager.GetInstance().nearestPlayer.position.x, transform.position.y, GameManager.GetInstance().nearestPlayer.position.z));
			
			float ray = rotSpawner.Evaluate(Time.time - startTime);
			for(int i = 0; i < numberBullets; i++)
			{
				// Each laser sits at the centre of one of numberBullets equal slices of maxRay, on
				// top of the curve offset: with maxRay 90 and 3 lasers the offsets are -30, 0 and
				// 30.
				CreateLaser(
					transform.position,
					transform.rotation * Quaternion.Euler(new Vector3(0, ray, 0)) * Quaternion.Euler(new Vector3(0, (-maxRay/2) + ((maxRay/numberBullets) * (i+0.5f)), 0))
				);
			}
			
			float timerB = timer.Evaluate(Time.time - startTime);
			yield return new WaitForSeconds(timerB);
		}
	}
}
