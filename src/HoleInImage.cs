/*
 * Makes part of the image's texture transparent at start: a strip half the camera's pixel width,
 * starting a quarter of the way in and spanning the full camera height. SetPixels needs the
 * texture to be readable and at least that large.
 */
using UnityEngine;
using UnityEngine.UI;

public class HoleInImage : MonoBehaviour
{
    public Image image;
    public Camera cameraGame;

    void Start()
    {
        Texture2D texture = image.mainTexture as Texture2D;

        Color[] transparentPixels = new Color[cameraGame.pixelWidth / 2 * cameraGame.pixelHeight];
        for (int i = 0; i < (cameraGame.pixelWidth / 2 * cameraGame.pixelHeight); i++)
        {
            transparentPixels[i] = Color.clear;
        }

        texture.SetPixels(cameraGame.pixelWidth / 4, 0, cameraGame.pixelWidth / 2, cameraGame.pixelHeight, transparentPixels);
        texture.Apply(false);
    }

}
