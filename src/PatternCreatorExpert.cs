/*
 * A standalone emitter that instantiates a fresh prefab for each shot instead of using the pools,
 * and starts firing single bullets from its own Start. The interval is worked out once from timer
 * and the first iterRay value. Each shot's angle is the previous shot's curve value plus 4000
 * times the current one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatternCreatorExpert : MonoBehaviour
{
    public float timer;

    public bool patternGoing;

    public AnimationCurve rotOvrLifetime;

    public AnimationCurve spdOvrLifetime;

    public AnimationCurve iterRay;

    public GameObject bulletPrefab;

    private float startTime;

    private float delay;

    private int shotCount;

    private float lastAngle;

    void Start()
    {
        Application.targetFrameRate = 60;
        Debug.Log(iterRay);
        // With timer 1 and iterRay(0) of 10, 360/10 gives 36 steps per turn, so delay is 1/36 and
        // rounds to 0.028. If iterRay(0) is 0, the float division gives infinity and delay becomes
        // 0.
        delay = timer / (360 / iterRay.Evaluate(0));
        Debug.Log("before : " + delay);
        delay = Mathf.Round(delay*1000)/1000;
        Debug.Log("after : " + delay);
        StartCoroutine(Pattern());
    }

    private Object Create(Vector3 pos, Quaternion rot, AnimationCurve speed, AnimationCurve rotLT = null)
    {
        GameObject bullObj = Instantiate(bulletPrefab, pos, rot);
        Bullet bulletComp = bullObj.GetComponent<Bullet>();
        bulletComp.speed = speed;
        if (rotLT != null) bulletComp.rotOvrLifetime = rotLT;
        bulletComp.creationTime = Time.time;
        return bullObj;
    }

    IEnumerator Pattern()
    {
        while (patternGoing)
        {
            Debug.Log("creationBuillezer i : " + shotCount + ", angle : " + shotCount + ", delay : " + delay);
            // The curve is read at a thirtieth of real time, so 30 seconds of play equal 1
            // on the curve.
            Create(this.transform.position, this.transform.rotation * Quaternion.Euler(new Vector3(0, lastAngle+4000*iterRay.Evaluate((Time.time - startTime)/30), 0)), spdOvrLifetime, rotOvrLifetime);
            // Stores the raw curve value, not the full angle, as the base for the next shot.
            lastAngle = iterRay.Evaluate((Time.time - startTime) / 30);
            shotCount++;
            yield return new WaitForSeconds(delay);
        }
    }
}
