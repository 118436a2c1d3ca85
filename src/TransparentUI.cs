/*
 * Fades a UI element's images out while the player stands in the world area beneath it, and back
 * in when the player leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransparentUI : MonoBehaviour
{
    public Transform player;

    private RectTransform rectUI;

    private float alphaGoal;

    private CanvasRenderer[] imageUI;

    private float xMin;
    private float xMax;
    private float yMin;
    private float yMax;

    // Start is called before the first frame update
    void Start()
    {
        rectUI = GetComponent<RectTransform>();
        imageUI = GetComponentsInChildren<CanvasRenderer>();
        Camera cam = GameManager.GetInstance().gameCamera;
        // The anchors are viewport fractions, so the game camera turns them into world points.
        // World z serves as the vertical bound because play happens on the XZ plane.
        Vector3 leftBot = cam.ViewportToWorldPoint(new Vector3(rectUI.anchorMin.x, rectUI.anchorMin.y, 0f));
        Vector3 rightTop = cam.ViewportToWorldPoint(new Vector3(rectUI.anchorMax.x, rectUI.anchorMax.y, 0f));

        xMin = leftBot.x;
        xMax = rightTop.x;
        yMin = leftBot.z;
        yMax = rightTop.z;
    }

    // Update is called once per frame
    void Update()
    {
        if((player.position.x < xMax && player.position.x > xMin) && (player.position.z < yMax && player.position.z > yMin))
        {
            alphaGoal = 0f;
        }
        else
        {
            alphaGoal = 1f;
        }

        foreach (var image in imageUI)
        {
            // Each frame moves the alpha 30% of the way toward the goal: from 1 toward 0 it goes
            // 0.7, 0.49, 0.343, so the fade speed depends on frame rate.
            image.SetAlpha(Mathf.Lerp(image.GetAlpha(), alphaGoal, 0.3f));
        }
    }
}
