// Stand-in for the Unity engine (not Unity's code): textures, renderers, cameras, particles, audio
// and immediate GUI, written from what the game's scripts call. A camera paints flat boxes and bands
// into its target texture, seen from above (world x to the right, world z up the screen).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Color[] pixels;
        public int width { get; }
        public int height { get; }

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, whereas Unity clamps or
        /// repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                Array.Copy(from.pixels, ((int)source.y + j) * from.width + (int)source.x, pixels, (destY + j) * width + destX, (int)source.width);
        }

        /// <summary>
        /// An empty body: the pixel array is read directly, so nothing is uploaded, whereas Unity's
        /// Apply sends the changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Renderer : Component
    {
        Material ownMaterial;
        public bool enabled { get; set; } = true;
        public Material material { get => ownMaterial ??= new Material(); set => ownMaterial = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        public float widthMultiplier { get; set; } = 1;
        public float startWidth => widthMultiplier;
        public float endWidth => widthMultiplier;
        public Gradient colorGradient { get; set; } = new Gradient();
        public Color startColor => colorGradient.Evaluate(0);
        public Color endColor => colorGradient.Evaluate(1);
        public void SetPositions(Vector3[] newPositions) => positions = (Vector3[])newPositions.Clone();
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class ParticleSystem : Component
    {
        Color color;
        Vector3 shapeScale;
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        /// <summary>
        /// This only raises the flag: no particles are emitted and isPlaying never turns false
        /// again, unlike Unity, where it turns false once a non-looping system has finished.
        /// </summary>
        public void Play() => isPlaying = true;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get => system.color; set => system.color = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public Vector3 scale { get => system.shapeScale; set => system.shapeScale = value; }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing is heard and playback never ends, so isPlaying stays true after a clip is
        /// played, whereas in Unity it turns false when a non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        float PixelsPerUnit => pixelHeight / (2 * orthographicSize);

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * pixelWidth / PixelsPerUnit, c.y - position.z, c.z + (position.y - 0.5f) * pixelHeight / PixelsPerUnit);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) * PixelsPerUnit + pixelWidth / 2f, (position.z - c.z) * PixelsPerUnit + pixelHeight / 2f, c.y - position.y);
        }

        /// <summary>Clears the target texture, then paints every visible renderer in its exact colour.</summary>
        public void Render()
        {
            RenderTexture target = targetTexture;
            // With no target texture this stub draws nothing, whereas Unity renders to the screen.
            if (target == null) return;
            Array.Fill(target.pixels, backgroundColor);
            float ppu = PixelsPerUnit;
            foreach (Renderer r in Host.Live<Renderer>())
            {
                if (!r.enabled || (cullingMask & (1 << r.gameObject.layer)) == 0) continue;
                if (r is LineRenderer line)
                {
                    for (int i = 1; i < line.positions.Length; i++)
                        PaintBand(target, WorldToScreenPoint(line.positions[i - 1]), WorldToScreenPoint(line.positions[i]), line.widthMultiplier * ppu / 2, line.startColor);
                    continue;
                }
                Vector3 centre = WorldToScreenPoint(r.transform.position), scale = r.transform.lossyScale;
                float hw = Math.Abs(scale.x) * ppu / 2, hh = Math.Abs(scale.z) * ppu / 2;
                Paint(target, centre.x - hw, centre.y - hh, centre.x + hw, centre.y + hh, r is SpriteRenderer s ? s.color : r.material.color, (x, y) => true);
            }
        }

        static void PaintBand(RenderTexture target, Vector3 a, Vector3 b, float halfWidth, Color color)
        {
            if (halfWidth <= 0) return;
            float dx = b.x - a.x, dy = b.y - a.y, lengthSq = dx * dx + dy * dy;
            Paint(target, Math.Min(a.x, b.x) - halfWidth, Math.Min(a.y, b.y) - halfWidth, Math.Max(a.x, b.x) + halfWidth, Math.Max(a.y, b.y) + halfWidth, color, (x, y) =>
            {
                float t = lengthSq == 0 ? 0 : Math.Clamp(((x - a.x) * dx + (y - a.y) * dy) / lengthSq, 0, 1);
                float ex = a.x + t * dx - x, ey = a.y + t * dy - y;
                return ex * ex + ey * ey <= halfWidth * halfWidth;
            });
        }

        static void Paint(RenderTexture target, float x0, float y0, float x1, float y1, Color color, Func<float, float, bool> inside)
        {
            int fromX = Math.Max(0, (int)Math.Floor(x0)), toX = Math.Min(target.width - 1, (int)Math.Floor(x1));
            int fromY = Math.Max(0, (int)Math.Floor(y0)), toY = Math.Min(target.height - 1, (int)Math.Floor(y1));
            for (int y = fromY; y <= toY; y++)
                for (int x = fromX; x <= toX; x++)
                    if (inside(x + 0.5f, y + 0.5f)) target.pixels[y * target.width + x] = color;
        }
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1;
        public float GetAlpha() => alpha;
        public void SetAlpha(float alpha) => this.alpha = alpha;
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty here, whereas Unity recomputes canvas layouts in this call.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn in this frame's OnGUI, for the host to show.</summary>
        public static readonly List<string> labels = new List<string>();
        /// <summary>
        /// Only the text is kept. Position and style are ignored and nothing is drawn, unlike
        /// Unity.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
    }
}
