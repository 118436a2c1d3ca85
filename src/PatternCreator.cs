/*
 * Holds the shared settings for a bullet emitter and turns them into pooled bullets and lasers.
 * Subclasses call TurnOn, which sets startTime, and then run a Pattern coroutine that calls Create
 * or CreateLaser with a position and rotation. Create and CreateLaser take objects from the front
 * of the GameManager pools and move them to the active lists. They then copy this emitter's
 * settings onto the Bullet or Laser component and call its Start. Curves described as spanning the
 * spawner's life are read at Time.time - startTime, so the same curve gives a different value for
 * each volley. When patternBulletsBool is set, each bullet gets its own copy of another emitter
 * and starts it, which lets patterns nest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PatternCreator : MonoBehaviour
{
    /// <summary>
    /// World-space offsets added to each spawn point. Every entry yields one object per Create or
    /// CreateLaser call, so three entries triple each volley. An empty list gets Vector3.zero added
    /// on first use and keeps it.
    /// </summary>
    public List<Vector3> moreInstantiations;

    // GENERAL
    [Tooltip("The delay with which the source will start emitting.")]
    public float delay;

    /// <summary>
    /// Subclasses read this at seconds since startTime to get the wait before the next volley. A
    /// value of 0.5 at t=2 means volleys half a second apart at that moment.
    /// </summary>
    [Tooltip("The time in seconds between the creation of 2 sets of bullets.")]
    public AnimationCurve timer;

    /// <summary>
    /// Read at seconds since startTime; the Prog and Ultimate emitters add each value to a running
    /// angle.
    /// </summary>
    [Tooltip("The angle between 2 bullets over the time of start of the pattern. (useless in burst and line).")]
    public AnimationCurve iterRay;

    /// <summary>
    /// Loop condition for the subclass Pattern coroutines; TurnOn sets it and TurnOff clears it.
    /// </summary>
    public bool patternGoing;

    // BULLETS
    [Space(40)]
    [Header("Bullet Parameters")]

    [Tooltip("The rotation of the bullet in degrees over its lifetime. In seconds divided by 10 (0.2 on the curve = 2 seconds in the game).")]
    public AnimationCurve rotOvrLifetime;

    [Tooltip("The speed of the bullet over its lifetime. In seconds divided by 10 (0.2 on the curve = 2 seconds in the game).")]
    public AnimationCurve spdOvrLifetime;

    [Tooltip("The lifetime of a bullet emitted by this source.")]
    public float lifetime;

    /// <summary>
    /// Both offsets are rotated by the spawn rotation and read at spawner time, not bullet
    /// lifetime, so "left" and "forward" follow the direction each bullet is fired in.
    /// </summary>
    [Tooltip("The offset in x of the instantiation of bullets/lasers. Putting 1 will result in bullets being created 1 unit left of its supposed instantiation.")]
    public AnimationCurve offsetX;

    [Tooltip("The offset in z of the instantiation of bullets/lasers. Putting 1 will result in bullets being created 1 unit forward of its supposed instantiation.")]
    public AnimationCurve offsetZ;

    /// <summary>
    /// Each value maps to the sprite of the same name under BulletSprites, loaded through Resources
    /// in Create.
    /// </summary>
    public enum BulletSprites { Base, Large, Round, Tall, Base2, Large2, Round2, Tall2 };

    [Tooltip("The sprite to apply to the bullets of this pattern.")]
    public BulletSprites bulletsSprite;

    // STOP

    [Space(40)]
    [Header("Stop")]

    [Tooltip("Wether the bullet should stop after timeToStop seconds.")]
    public bool stop;

    /// <summary>
    /// Read once per bullet in Create at spawner time; the stop flag is passed along beside it.
    /// </summary>
    [Tooltip("The time it takes before the bullet completely stops. Don't check stopBullet if you don't want the bullet to stop.")]
    public AnimationCurve timeToStop;

    // FOCUS

    [Space(40)]
    [Header("Focus")]

    [Tooltip("Wether the bullet should focus the player after timerFocus seconds.")]
    public bool bulletFocus;

    [Tooltip("The time before the bullet goes straight towards the player. bulletFocus needs to be true.")]
    public float timerFocus;

    [Tooltip("Check this if this pattern is attached to the player 2.")]
    public bool player2;

    // BULLET PATTERNS

    [Space(40)]
    [Header("Spawn Patterns")]

    [Tooltip("If checked, each bullet created will play the pattern put in the next slot.")]
    public bool patternBulletsBool;

    /// <summary>
    /// Used as a template: its public fields are copied onto a new component of the same type on
    /// each bullet.
    /// </summary>
    [Tooltip("The pattern each bullet will play.")]
    public PatternCreator patternBullets;

    // SCALE

    [Space(40)]
    [Header("Scale")]

    [Tooltip("Wether the curves about the scale of the bullet (the 4 next ones) should be taken into account.")]
    public bool changeScale;

    [Tooltip("The width of the bullets over the time of the spawner's life. 0.25 is the standard size.")]
    public AnimationCurve widthBullet;

    [Tooltip("The length of the bullets over the time of the spawner's life. 0.5 is the standard size.")]
    public AnimationCurve lengthBullet;

    [Tooltip("The width-multiplier of the bullet over its own lifetime. Put 1 if you don't want to change anything.")]
    public AnimationCurve widthBulletOvrLifetime;

    [Tooltip("The length-multiplier of the bullet over its own lifetime. Put 1 if you don't want to change anything.")]
    public AnimationCurve lengthBulletOvrLifetime;

    // COLORS

    [Space(40)]
    [Header("Color")]

    [Tooltip("you can touch this one to chose the color (not anymore the one under it now)")]
    public Material matColor;

    [Tooltip("touch this for the color")]
    public Color color;

    // LASER

    [Space(40)]
    [Header("Laser")]

    public Gradient gradientCaution;

    public Gradient gradientAttack;

    public float lengthLaser;

    public float widthLaser;

    public float chargeTimeLaser;

    public float uptimeLaser;

    // INVISIBLE

    [HideInInspector]
    public Object obj;

    /// <summary>
    /// Last bullet handed out by Create, which returns it.
    /// </summary>
    [HideInInspector]
    public GameObject bullObj;

    [HideInInspector]
    public GameObject laserObj;

    /// <summary>
    /// TurnOn sets this to Time.time plus delay, so curves read 0 at the first volley; TurnOff sets
    /// it to NaN.
    /// </summary>
    [HideInInspector]
    public float startTime;

    [HideInInspector]
    public int delFirsts;

    [Space(40)]
    [Header("Other")]
    [Tooltip("If checked, the bullets will despawn if they get outside of the camera. Unchecking it will let bullets get out of the camera, and potentially come back in the view.\nIf you uncheck it, don't abuse on the number of bullets and put a reasonable lifetime value because it's the only way bullets will despawn.")]
    public bool boundToCamera = true;

    public float loadingSpeedLaser = 50f;

    public float growingSpeedLaser;

    /// <summary>
    /// Does nothing here; subclasses override it to start their Pattern coroutine, and Create calls
    /// it on copied emitters.
    /// </summary>
    public virtual void TurnOn()
    {
    }

    public virtual void TurnOff()
    {
    }

    /// <summary>
    /// Spawns one bullet per moreInstantiations entry, all facing rot, and returns the last one.
    /// speed becomes the bullet's speed curve. A null rotLT leaves the bullet's rotOvrLifetime as
    /// it already was.
    /// </summary>
    public Object Create(Vector3 pos, Quaternion rot, AnimationCurve speed, AnimationCurve rotLT = null)
    {
        if (moreInstantiations.Count == 0) moreInstantiations.Add(Vector3.zero);
        foreach (Vector3 vec in moreInstantiations)
        {
            // Takes the first pooled bullet; an empty bulletPool makes index 0 throw
            // ArgumentOutOfRangeException. Moving it to bulletPoolActive keeps each object in
            // exactly one list.
            bullObj = GameManager.GetInstance().bulletPool[0];
            GameManager.GetInstance().bulletPool.RemoveAt(0);
            GameManager.GetInstance().bulletPoolActive.Add(bullObj);
	        bullObj.SetActive(true);
            Bullet bulletComp = bullObj.GetComponent<Bullet>();
            bulletComp.creator = this;
            // With offsetX 1, offsetZ 0 and rot a 90 degree turn about y, rot * (1,0,0) is
            // (0,0,-1), so the bullet moves one unit along -z.
            bullObj.transform.position = vec + pos + rot *  new Vector3(offsetX.Evaluate(Time.time - startTime), 0, offsetZ.Evaluate(Time.time - startTime));
			bullObj.transform.rotation = rot;
            bulletComp.changeScale = changeScale;
            if (changeScale)
            {
                // Width and length come from the spawner-time curves, while y stays 0.25. The
                // starting localScale also multiplies by the lifetime curves at 0: a width of 0.5
                // and widthBulletOvrLifetime(0) of 2 give x = 1.
                bulletComp.initialScale = new Vector3(widthBullet.Evaluate(Time.time - startTime), 0.25f, lengthBullet.Evaluate(Time.time - startTime));
                bullObj.transform.localScale = new Vector3(bulletComp.initialScale.x * widthBulletOvrLifetime.Evaluate(0), bulletComp.initialScale.y, bulletComp.initialScale.z * lengthBulletOvrLifetime.Evaluate(0));
                bulletComp.widthOvrLifetime = widthBulletOvrLifetime;
                bulletComp.lengthOvrLifetime = lengthBulletOvrLifetime;
            }
            else
            {
                // Without changeScale the bullet is reset to the default size, because a pooled
                // object keeps the scale of its last use.
                bullObj.transform.localScale = new Vector3(0.25f,0.25f,0.5f);
            }
            // Runs on every spawn; each case loads the asset named after the enum value.
            switch (bulletsSprite)
            {
                case BulletSprites.Base:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Base");
                    break;
                case BulletSprites.Large:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Large");
                    break;
                case BulletSprites.Round:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Round");
                    break;
                case BulletSprites.Tall:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Tall");
                    break;
                case BulletSprites.Base2:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Base2");
                    break;
                case BulletSprites.Large2:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Large2");
                    break;
                case BulletSprites.Round2:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Round2");
                    break;
                case BulletSprites.Tall2:
                    bulletComp.sprite.sprite = Resources.Load<Sprite>("BulletSprites/Tall2");
                    break;
            }

            bulletComp.sprite.color = color;

            bulletComp.lifetime = lifetime;
            bulletComp.speed = speed;
            if (rotLT != null) bulletComp.rotOvrLifetime = rotLT;
            bulletComp.creationTime = Time.time;

            bulletComp.focusPlayer = bulletFocus;
            bulletComp.timeFocusPlayer = timerFocus;

            // Evaluated once here, so each bullet keeps the stop time from the moment it spawned.
            bulletComp.timeBeforeStopping = timeToStop.Evaluate(Time.time - startTime);
            bulletComp.stop = stop;

            bulletComp.boundToCamera = boundToCamera;
			// Reflection copies every public field, including inherited ones, from the template
			// onto a new component of its exact type. Reference fields such as the curves end up
			// shared with the template, not cloned. TurnOn then resets patternGoing and startTime
			// on the copy, so its timing starts now.
			if(patternBulletsBool){
				System.Type localType = patternBullets.GetType();
				Component copy = bullObj.AddComponent(localType);
                System.Reflection.FieldInfo [] fields = localType.GetFields();
                foreach (var field in fields)
                {
                    field.SetValue(copy,field.GetValue(patternBullets));
                }
                copy.GetComponent<PatternCreator>().TurnOn();
			}
            // Start is called by hand only after every field is set, so the reused pooled object
            // starts with this spawn's settings.
            bulletComp.Start();
        }
        return bullObj;
    }

    /// <summary>
    /// Follows the same flow as Create but draws from laserPool. Offsets and moreInstantiations
    /// apply the same way, but the scale, sprite and spawn-pattern settings do not.
    /// </summary>
    public Object CreateLaser(Vector3 pos, Quaternion rot)
    {
        if (moreInstantiations.Count == 0) moreInstantiations.Add(Vector3.zero);
        foreach (Vector3 vec in moreInstantiations)
        {
            laserObj = GameManager.GetInstance().laserPool[0];
            GameManager.GetInstance().laserPool.RemoveAt(0);
            GameManager.GetInstance().laserPoolActive.Add(laserObj);
	        laserObj.SetActive(true);
            Laser laserComp = laserObj.GetComponent<Laser>();
            laserComp.creator = this;
            laserComp.length = lengthLaser;
            laserObj.transform.position = vec + pos + rot * new Vector3(offsetX.Evaluate(Time.time - startTime), 0, offsetZ.Evaluate(Time.time - startTime));
			laserObj.transform.rotation = rot;
            laserComp.gradientCaution = gradientCaution;
            laserComp.gradientAttack = gradientAttack;
            laserComp.width = widthLaser;
            laserComp.chargeTime = chargeTimeLaser;
            laserComp.uptime = uptimeLaser;
            laserComp.loadingSpeed = loadingSpeedLaser;
            laserComp.growingSpeed = growingSpeedLaser;
            laserComp.creationTime = Time.time;
            laserComp.Start();
        }
        return laserObj;
    }

    /// <summary>
    /// The base class has no pattern; only subclasses yield volleys.
    /// </summary>
    public virtual IEnumerator Pattern() { return null; }
}
