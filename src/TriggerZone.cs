/*
 * A zone the players must stand in for timeNecessary seconds while it is unlocked. Once that time
 * is reached, it reports to GameManager.AddTrigger a single time and turns green. Time adds up per
 * player and is kept when they step out, so two players fill it twice as fast. The zone can also
 * travel between Waypoints, and Disable resets its progress and hides it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerZone : MonoBehaviour
{
    private int nbPlayersIn;
    private float time;
    [Tooltip("The time you have to stay in the trigger to activate it.")]
    [HideInInspector] public float timeNecessary;

    [HideInInspector] public bool[] playerIn = new bool[2];

    [HideInInspector] public bool locked = true;

    public bool moving;
    public float speed;
    private float progression;
    public List<Vector3> Waypoints;
    public bool loopPosition;
    public bool lerpAcceleration;
    private int currentPosition;
    private Vector3 lastPos;
    private bool activated;
    private Material mat;
    private Transform triggerTransform;



    // Start is called before the first frame update
    void Start()
    {
        triggerTransform = GetComponent<Transform>();
        mat = GetComponent<Renderer>().material;
        lastPos = triggerTransform.localPosition;
    }

    public void Disable()
    {
        if(mat == null)
        {
            mat = GetComponent<Renderer>().material;
        }
        mat.color = new Color(1f, 0f, 0f, 0.1f);
        time = 0;
        activated = false;
        for (int i = 0; i < playerIn.GetLength(0); i++)
        {
            playerIn[i] = false;
        }

        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (moving == true)
        {
            // Progress on a segment rises each frame by speed divided by the segment's length,
            // without deltaTime. For example, speed 0.05 on a 5-unit segment moves 1% per frame,
            // about 100 frames end to end.
            progression += speed / (Waypoints[currentPosition] - lastPos).magnitude;

            triggerTransform.localPosition = Vector3.Lerp(lastPos, Waypoints[currentPosition], progression);

            if ((Waypoints[currentPosition] - triggerTransform.localPosition).magnitude < 0.1f)
            {
                lastPos = Waypoints[currentPosition];
                currentPosition++;
                progression = 0f;
                if(currentPosition >= Waypoints.Count)
                {
                    if(loopPosition == false)
                    {
                        // Reversing the list makes the zone travel back along the same path
                        // instead of heading from the last waypoint straight to the first.
                        Waypoints.Reverse();
                    }
                    currentPosition = 0;
                }
            }
        }

        nbPlayersIn = 0;
        foreach(var p in playerIn)
        {
            if (p == true && locked == false)
            {
                nbPlayersIn++;
            }
        }

        time += Time.deltaTime * nbPlayersIn;

        // The color goes from red to yellow as time approaches timeNecessary; the gray for locked
        // and green for activated below override it.
        mat.color = Color.Lerp(new Color(1f, 0f, 0f, 0.1f), new Color(1f, 1f, 0f, 0.1f), time / timeNecessary);

        if (locked == true)
        {
            mat.color = new Color(0.5f, 0.5f, 0.5f, 0.1f);
        }

        if (activated == true)
        {
            mat.color = new Color(0f, 1f, 0f, 0.1f);
        }

        if (time >= timeNecessary && activated == false)
        {
            activated = true;
            GameManager.GetInstance().AddTrigger();
        }
    }

    private void OnTriggerEnter(Collider c)
    {
        if (c.GetComponent<Player>() != null)
        {
            // playerNbr starts at 1, so it is shifted down by one to index the two-slot playerIn
            // array.
            playerIn[c.GetComponent<Player>().playerNbr - 1] = true;
        }
    }

    private void OnTriggerExit(Collider c)
    {
        if (c.GetComponent<Player>() != null)
        {
            playerIn[c.GetComponent<Player>().playerNbr - 1] = false;
        }
    }
}
