/*
 * Runs a laser through three phases in Update. First the caution line grows from the origin to
 * full length, then it blinks while chargeTime counts down, and then the laser fires, widening to
 * width and staying for uptime seconds. Disable can end it in any phase, optionally with a
 * particle burst along the beam, and DisableCoroutine shrinks the line before returning the object
 * to GameManager's laser pool. A separate collisionRay is drawn alongside the visible cautionRay
 * at 80% of its width.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Laser : MonoBehaviour
{
    [HideInInspector] public LineRenderer cautionRay;
    private Transform transLaser;
    public LineRenderer collisionRay;
    public ParticleSystem despawnParticle;

    public float growingSpeed;
    public float loadingSpeed = 50f;
    public float length;
    public float width;
    public float chargeTime;
    public float uptime;
    public Gradient gradientCaution;
    public Gradient gradientAttack;

    private float progression;
    private float progressionWidth;
    private float timerLoading;
    private float chargeTimeMax;

    private bool loading;
    private bool firing;
    private bool fired;
    private bool disabled;

    public PatternCreator creator;

    public float creationTime;

    public void Start()
    {
        // Stopping pending invokes and clearing the phase flags here puts the laser back into the
        // loading phase.
        CancelInvoke();

        cautionRay = GetComponent<LineRenderer>();

        collisionRay.widthMultiplier = 0f;
        cautionRay.colorGradient = gradientCaution;
        cautionRay.widthMultiplier = 0.15f;

        progressionWidth = cautionRay.startWidth;

        transLaser = transform;

        cautionRay.SetPositions(new Vector3[]{
        transLaser.position,
        transLaser.position
        });

        collisionRay.SetPositions(new Vector3[]
        {
        transLaser.position,
        transLaser.position + (transform.forward * length)
        });

        //Set les variables à 0

        chargeTimeMax = chargeTime;
        progression = 0f;
        progressionWidth = 0f;

        firing = false;
        fired = false;
        loading = true;
        disabled = false;
    }

    public void Disable(bool reset = false)
    {
        CancelInvoke();
        GameManager.GetInstance().laserPoolActive.Remove(gameObject);
        // The burst plays only when the laser is cleared while firing. A caution line cleared
        // during loading or charging just shrinks away.
        if (reset == true && firing == true)
        {
            ParticleSystem ps;
            if (GameManager.GetInstance().PSPoolLaser.Count > 0)
            {
                ps = GameManager.GetInstance().PSPoolLaser[0];
                GameManager.GetInstance().PSPoolLaser.RemoveAt(0);
                // The burst sits at the beam's midpoint. Its shape is scaled to the current width
                // and the full length, and its color is halfway between the caution line's two end
                // colors.
                ps.transform.position = transLaser.position + (transLaser.forward * length / 2);
                ps.transform.rotation = transLaser.rotation;
            }
            else
            {
                ps = Instantiate(despawnParticle, transLaser.position + (transLaser.forward * length / 2), transLaser.rotation);
            }
            ParticleSystem.MainModule psMain = ps.main;
            psMain.startColor = Color.Lerp(cautionRay.startColor, cautionRay.endColor, 0.5f);
            ParticleSystem.ShapeModule shape = ps.shape;
            shape.scale = new Vector3(progressionWidth, 0f, length);
            ps.gameObject.SetActive(true);
            GameManager.GetInstance().DisableParticleLaser(ps);
            ps.Play();
        }
        // A cleared laser stops firing and never fires again.
        firing = false;
        disabled = true;
        StartCoroutine(DisableCoroutine());
    }

    /// <summary>
    /// Shrinks the caution ray to zero width before returning the laser to the pool (Disable has
    /// already taken it off laserPoolActive). growingSpeed sets the rate of both widening and
    /// shrinking.
    /// </summary>
    IEnumerator DisableCoroutine()
    {
        // The collision line disappears at once, while the visible line shrinks over several
        // frames.
        collisionRay.widthMultiplier = 0f;
        while (cautionRay.endWidth > 0)
        {
            cautionRay.widthMultiplier -= Time.deltaTime * growingSpeed;
            yield return null;
        }
        GameManager.GetInstance().laserPool.Add(gameObject);
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (loading)
        {
            progression += loadingSpeed * Time.deltaTime;
            cautionRay.SetPosition(1, transLaser.position + (transLaser.forward * progression));
            // Length grows at loadingSpeed units per second: a speed of 50 reaches a length of 20
            // in 0.4 s.
            if (progression >= length)
            {
                loading = false;
            }
        }
        else
        {
            chargeTime -= Time.deltaTime;
            timerLoading += Time.deltaTime;
            // Blink timing uses chargeTimeMax, the duration copied from chargeTime in Start,
            // because chargeTime itself counts down. With 2 s the line hides after 0.25 s, then
            // reappears and restarts the cycle at 0.5 s.
            if (timerLoading > (chargeTimeMax / 8))
            {
                cautionRay.widthMultiplier = 0f;
                if (timerLoading > (chargeTimeMax / 4))
                {
                    cautionRay.widthMultiplier = 0.15f;
                    timerLoading = 0f;
                }
            }
            if (chargeTime <= 0 && disabled == false)
            {
                firing = true;
            }
        }

        if (firing == true)
        {
            cautionRay.colorGradient = gradientAttack;
            // Width is started once; fired stays true so the coroutine is not restarted on later
            // frames.
            if (fired == false)
            {
                StartCoroutine(Width());
                fired = true;
            }
            cautionRay.widthMultiplier = progressionWidth;
            collisionRay.widthMultiplier = progressionWidth * 0.8f;
            uptime -= Time.deltaTime;
            // Setting disabled before calling Disable makes this branch run a single time.
            if (uptime <= 0 && disabled == false)
            {
                firing = false;
                disabled = true;
                Disable(false);
                
            }
        }
    }

    IEnumerator Width()
    {
        // The step comes after the yield, so growth starts on the next frame, and the final
        // assignment trims the overshoot. For example, growingSpeed 10 and width 1 reach full
        // width after about 0.1 s.
        while(progressionWidth <= width)
        {
            yield return null;
            progressionWidth += Time.deltaTime * growingSpeed;
        }
        progressionWidth = width;

    }

}
