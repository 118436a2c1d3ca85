/*
 * Detects hits by color instead of physics. The attached camera renders into its own
 * RenderTexture, and after each render the image is copied to the CPU. The pixels around each
 * active player's screen position are then scanned for the exact color (1, 1, 0, 0). A match
 * resets the current pattern and removes health from that player, and god mode, read once in
 * Start, skips the check.
 */
using UnityEngine;

[RequireComponent(typeof(RenderTexture))]
public class CollisionDetection : MonoBehaviour
{
    private RenderTexture mainTexture;
    private Camera cameraCollision;
    private Texture2D tex;
    private int pixelWidth;
    private int pixelHeight;
    private bool godmode;

    public void OnPreRender()
    {
    }

    private void Start()
    {
        cameraCollision = GetComponent<Camera>();
        mainTexture = new RenderTexture(cameraCollision.pixelWidth, cameraCollision.pixelHeight, 24);
        cameraCollision.targetTexture = mainTexture;
        tex = new Texture2D(mainTexture.width, mainTexture.height);
        pixelWidth = cameraCollision.pixelWidth;
        pixelHeight = cameraCollision.pixelHeight;

        godmode = GameManager.godmode;
    }

    void OnPostRender()
    {
       
        if (godmode == false)
        {
            Vector3[] pos = { cameraCollision.WorldToScreenPoint(GameManager.GetInstance().player[0].position) };
            if (GameManager.coop == true)
            {
                pos = new Vector3[] { cameraCollision.WorldToScreenPoint(GameManager.GetInstance().player[0].position), cameraCollision.WorldToScreenPoint(GameManager.GetInstance().player[1].position) };
            }
            Texture2D texture = GetRTPixels(cameraCollision.targetTexture);
            for (int i = 0; i < pos.GetLength(0); i++)
            {
                // A hidden player (respawning or after game over) can't be hit.
                if (!GameManager.GetInstance().player[i].gameObject.activeInHierarchy) continue;

                Vector3 p = pos[i];
                // The scanned square has half sizes of width/100 and height/100 in integer pixels,
                // so a 1920 × 1080 camera checks 38 × 20 pixels around each player.
                for (int j = (int)(p.x - (pixelWidth / 100)); j < (int)(p.x + (pixelWidth / 100)); j++)
                {
                    for (int k = (int)(p.y - (pixelHeight / 100)); k < (int)(p.y + (pixelHeight / 100)); k++)
                    {

                        if (texture.GetPixel(j, k) == new Color(1f, 1f, 0, 0))
                        {
                            // Moving both indices to their upper bounds and then breaking leaves
                            // both loops, so a player is hit at most once per frame.
                            j = (int)(p.x + (pixelWidth / 100));
                            k = (int)(p.y + (pixelHeight / 100));

                            GameManager.GetInstance().ResetPattern();
                            // Players are numbered from 1 here, so index 0 becomes player 1.
                            GameManager.GetInstance().RemoveHealth(i + 1);
                            break;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// ReadPixels copies from whichever render texture is active, so rt is made active for the copy
    /// and the previous target is restored afterwards. The single Texture2D created in Start is
    /// refilled on each call.
    /// </summary>
    public Texture2D GetRTPixels(RenderTexture rt)
        {
            RenderTexture currentActiveRT = RenderTexture.active;
            RenderTexture.active = rt;
            Rect rect = new Rect(0, 0, rt.width, rt.height);

            tex.ReadPixels(rect, 0, 0);
            RenderTexture.active = currentActiveRT;

            return tex;
        }
    }
