/*
 * Turns a pattern's sources on and off, leaving out sources marked player2 unless coop is on. With
 * changingCamera set, it also moves four border transforms each frame along animation curves,
 * using the time since StartPattern, and pushes any player who ends up outside them back to the
 * border. StopPattern puts the borders back at the positions recorded in Start.
 */
using UnityEngine;

public class PatternManager : MonoBehaviour
{
    [Tooltip("The name of your pattern that will be shown to the whole world.")]
    public string name;
    [Tooltip("Put all your pattern's sources in there. No empty fields please.")]
    public PatternCreator[] sources;

    /// <summary>
    /// This is GameManager's player array, read once in Start, so it includes player 2 even when
    /// coop is off.
    /// </summary>
    private Transform[] playerTab;

    public bool changingCamera;

    public AnimationCurve leftOffset;

    public AnimationCurve rightOffset;

    public AnimationCurve topOffset;

    public AnimationCurve bottomOffset;

    /// <summary>
    /// The left and right borders are recorded on x, and the top and bottom borders on z.
    /// </summary>
    private float leftOrigin;
    private float rightOrigin;
    private float topOrigin;
    private float bottomOrigin;

    public Transform leftBorder;
    public Transform rightBorder;
    public Transform topBorder;
    public Transform bottomBorder;

    /// <summary>
    /// StartPattern sets this, so the curves are read from zero each time the pattern starts.
    /// </summary>
    private float startTime;
    private float elapsedTime;


    // Use this for initialization
    void Start()
    {
        if (changingCamera)
        {
            playerTab = GameManager.GetInstance().player;
            leftOrigin = leftBorder.position.x;
            rightOrigin = rightBorder.position.x;
            topOrigin = topBorder.position.z;
            bottomOrigin = bottomBorder.position.z;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (changingCamera)
        {
            elapsedTime = Time.time - startTime;
            foreach (var player in playerTab)
            {
                // Example: with leftOrigin -8 and a curve value of 1.5, the border moves to -6.5,
                // and a player at x = -7 is moved to -6.5.
                leftBorder.position = new Vector3(leftOrigin + leftOffset.Evaluate(elapsedTime), leftBorder.position.y, leftBorder.position.z);
                if ((player.position.x - (leftOrigin + leftOffset.Evaluate(elapsedTime))) < 0)
                {
                    player.position = new Vector3(leftOrigin + leftOffset.Evaluate(elapsedTime), player.position.y, player.position.z);
                }

                rightBorder.position = new Vector3(rightOrigin + rightOffset.Evaluate(elapsedTime), rightBorder.position.y, rightBorder.position.z);
                // The right border is an upper x limit: a player beyond it is moved back onto it.
                if ((rightOrigin + rightOffset.Evaluate(elapsedTime) - player.position.x) < 0)
                {
                    player.position = new Vector3(rightOrigin + rightOffset.Evaluate(elapsedTime), player.position.y, player.position.z);
                }

                topBorder.position = new Vector3(topBorder.position.x, topBorder.position.y, topOrigin + topOffset.Evaluate(elapsedTime));
                // The top border is an upper z limit, and the bottom border below is a lower z
                // limit.
                if ((topOrigin + topOffset.Evaluate(elapsedTime) - player.position.z) < 0)
                {
                    player.position = new Vector3(player.position.x, player.position.y, topOrigin + topOffset.Evaluate(elapsedTime));
                }

                bottomBorder.position = new Vector3(bottomBorder.position.x, bottomBorder.position.y, bottomOrigin + bottomOffset.Evaluate(elapsedTime));
                if ((player.position.z - (bottomOrigin + bottomOffset.Evaluate(elapsedTime))) < 0)
                {
                    player.position = new Vector3(player.position.x, player.position.y, bottomOrigin + bottomOffset.Evaluate(elapsedTime));
                }
            }
        }
    }

    public void StartPattern()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            // Sources marked player2 are started only in coop, and StopPattern uses the same test.
            if (GameManager.coop || !sources[i].player2)
            {
                sources[i].gameObject.SetActive(true);
                sources[i].TurnOn();
            }
        }
        startTime = Time.time;
    }

    public void StopPattern()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            if (GameManager.coop || !sources[i].player2)
            {
                sources[i].gameObject.SetActive(false);
                sources[i].TurnOff();
            }
        }
        // The borders go back to their starting positions, so the next start reads the curves from
        // the original layout.
        if (changingCamera)
        {
            leftBorder.position = new Vector3(leftOrigin, leftBorder.position.y, leftBorder.position.z);
            rightBorder.position = new Vector3(rightOrigin, rightBorder.position.y, rightBorder.position.z);
            topBorder.position = new Vector3(topBorder.position.x, topBorder.position.y, topOrigin);
            bottomBorder.position = new Vector3(bottomBorder.position.x, bottomBorder.position.y, bottomOrigin);
        }
    }
}
