/*
 * Moves a player on the XZ plane from that player's own input axes, chosen by its suffix in
 * inputs, and slides it along obstacles instead of stopping it dead. Each instance registers in
 * the static player array by playerNbr, which starts at 1. Solo play hides player 2, while coop
 * shifts the two players 2 units to either side.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player[] player = new Player[2];
    public float speed;
    public int playerNbr;

    private Vector3 movement;
    private Vector3 input;
    public float factorSlow;

    public LayerMask obstacleLayer;

    public GameObject attachedPatterns;
    public static string[] inputs = new string[2]; 
    

    private void Awake()
    {
       player[playerNbr - 1] = this;
    }
    void Start()
    {
        if(GameManager.coop == true)
        {
            transform.position += new Vector3(playerNbr == 1 ? -2 : 2, 0f, 0f);
        }
        else
        {
            if(playerNbr == 2)
            {
                gameObject.SetActive(false);
            }
        }
        if (inputs[0] == null)
        {
            inputs[0] = "solo";
        }

    }

    // Update is called once per frame
    void Update()
    {
        input = CalculateInput();

        movement = Input.GetButton("Focus player " + inputs[playerNbr - 1]) == true ? input * factorSlow : input;
        RaycastHit hit;
        // The ray spans one frame's step. If it hits, the step is reflected off the surface, and
        // averaging the two keeps only the part along the wall: (1, 0, 1) against a wall with
        // normal (−1, 0, 0) reflects to (−1, 0, 1) and moves (0, 0, 1). The step is skipped if the
        // reflected ray also hits.
        if (Physics.Raycast(transform.position, movement, out hit, movement.magnitude, obstacleLayer))
        {
            RaycastHit hitBis;
            if (!Physics.Raycast(hit.point, Vector3.Reflect(movement, hit.normal), out hitBis, movement.magnitude, obstacleLayer))
            {
                transform.position += (movement + Vector3.Reflect(movement, hit.normal)) / 2;
            }
        }
        else
        {
            transform.position += movement;
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Bullet")
        {
            Destroy(gameObject);
        }
    }

    Vector3 CalculateInput()
    {
        float deadZone = 0.4f;

        Vector2 input = new Vector2(Input.GetAxisRaw("Horizontal player " + inputs[playerNbr -1]), Input.GetAxisRaw("Vertical player " + inputs[playerNbr - 1]));
        // Axis values beyond ±0.4 snap to ±1 and those inside are zeroed. Normalizing then keeps
        // diagonals at the same speed, so (0.7, 0.5) becomes about (0.71, 0.71).
        if (input.x < -deadZone)
        {
            input.x = -1f;
        }
        if (input.x > deadZone)
        {
            input.x = 1f;
        }
        if (input.y < -deadZone)
        {
            input.y = -1f;
        }
        if (input.y > deadZone)
        {
            input.y = 1f;
        }
        if (Mathf.Abs(input.x) < deadZone)
            input.x = 0f;

        if (Mathf.Abs(input.y) < deadZone)
            input.y = 0f;

        input.Normalize();
        return new Vector3((input.x * speed * Time.deltaTime), 0f, (input.y * speed * Time.deltaTime));
    }
}
