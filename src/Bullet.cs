/*
 * Moves a pooled bullet each frame along its forward axis, with speed, yaw and optional width and
 * length driven by animation curves of its age since creationTime. Update can freeze it after a
 * countdown or turn it once toward the nearest player. It goes back to GameManager's pool through
 * Disable when its lifetime ends or, if boundToCamera is set, when it leaves the boundLB to
 * boundRU rectangle on the XZ plane.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float creationTime;
    public AnimationCurve rotOvrLifetime;
    public AnimationCurve speed;

    public bool changeScale;
    public AnimationCurve widthOvrLifetime;
    public AnimationCurve lengthOvrLifetime;

    public float lifetime;
    public Vector3 initialScale;

    public PatternCreator creator;

    public bool focusPlayer;
    public float timeFocusPlayer;

    public bool stop;
    public float timeBeforeStopping;
    public bool boundToCamera;

    public SpriteRenderer sprite;

    public ParticleSystem despawnParticle;

    private Transform transBullet;
    private Quaternion startRotation;

    private Vector3 player;

    private MeshRenderer[] renderers;

    // Start is called before the first frame update
    public void Start()
    {
        player = GameManager.GetInstance().nearestPlayer.position;

        transBullet = transform;
        startRotation = transBullet.rotation;

        renderers = GetComponentsInChildren<MeshRenderer>();
    }

    /// <summary>
    /// Moves the object from the active list to the free pool and deactivates it. With reset true
    /// it also plays a despawn burst at the bullet's position, reusing a pooled particle system
    /// when one is free and creating one otherwise.
    /// </summary>
    public void Disable(bool reset = false)
    {
        GameManager.GetInstance().bulletPool.Add(gameObject);
        GameManager.GetInstance().bulletPoolActive.Remove(gameObject);
        CancelInvoke();
        if (reset == true)
        {
            ParticleSystem ps;
            if (GameManager.GetInstance().PSPool.Count > 0)
            {
                ps = GameManager.GetInstance().PSPool[0];
                GameManager.GetInstance().PSPool.RemoveAt(0);
                ps.gameObject.SetActive(true);
                ps.transform.position = transBullet.position;

            }
            else
            {
                ps = Instantiate(despawnParticle, transBullet.position, transBullet.rotation);
            }
            GameManager.GetInstance().DisableParticle(ps);
            ps.Play();
        }
        Destroy(gameObject.GetComponent<PatternCreator>());
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Once the lifetime ends the bullet is back in the pool, so the rest of Update is skipped.
        if (Time.time - creationTime > lifetime)
        {
            Disable();
            return;
        }

        // Movement, scaling and rotation run only while timeBeforeStopping is non-negative. With
        // stop set it counts down, and once it drops below zero the bullet stays where it is,
        // while the lifetime and bounds checks still apply.
        if (timeBeforeStopping >= 0)
        {
            if (stop == true)
            {
                timeBeforeStopping -= Time.deltaTime;
            }
            if (focusPlayer == true)
            {
                timeFocusPlayer -= Time.deltaTime;
                if (timeFocusPlayer <= 0)
                {
                    focusPlayer = false;
                    // Turns toward the nearest player once. Clearing the rotation curve keeps the
                    // curve from overwriting this heading on later frames.
                    transBullet.LookAt(GameManager.GetInstance().nearestPlayer.position);
                    rotOvrLifetime = null;
                }
            }

            if (changeScale == true)
            {
                // The width and length curves take the age in seconds and the height is fixed at
                // 0.5, while the speed and rotation curves take the age divided by 10: at 2 s they
                // read their curves at 0.2.
                transBullet.localScale = new Vector3(initialScale.x * widthOvrLifetime.Evaluate(Time.time - creationTime), 0.5f, initialScale.z * lengthOvrLifetime.Evaluate(Time.time - creationTime));
            }
            // Displacement per frame is curve value × deltaTime × 4.5, so a curve value of 2 moves
            // the bullet 9 units per second.
            transBullet.position += transBullet.forward * speed.Evaluate((Time.time - creationTime) / 10f) * Time.deltaTime * 4.5f;

            if (rotOvrLifetime != null)
            {
                // The yaw is an absolute offset from the rotation cached in Start, not an amount
                // added each frame.
                transBullet.rotation = startRotation * Quaternion.Euler(0f, rotOvrLifetime.Evaluate((Time.time - creationTime) / 10f), 0f);
            }
        }

        if (boundToCamera == true)
        {
            if (GameManager.GetInstance().boundLB.x > transBullet.position.x || GameManager.GetInstance().boundLB.z > transBullet.position.z || GameManager.GetInstance().boundRU.x < transBullet.position.x || GameManager.GetInstance().boundRU.z < transBullet.position.z)
            {
                Disable();
            }

        }
    }
}
