// Stand-in for the Unity engine (not Unity's code): time, input, application settings, resources,
// scene loading and box physics, written from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Host.time;
        /// <summary>
        /// Fixed at one sixtieth of a second in this stub, where Unity measures each frame's real
        /// length.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float timeSinceLevelLoad => (float)(Host.time - Host.levelLoadTime);
    }

    /// <summary>Answers from what the host was told for this frame.</summary>
    public static class Input
    {
        public static bool GetButtonDown(string buttonName) => Host.pressed.Contains(buttonName);
        public static bool GetButton(string buttonName) => GetButtonDown(buttonName) || GetAxisRaw(buttonName) != 0;
        public static float GetAxisRaw(string axisName) => Host.held.TryGetValue(axisName, out float value) ? value : 0;
        public static string inputString => Host.typed;
        public static bool anyKeyDown => Host.pressed.Count > 0 || Host.typed.Length > 0;
    }

    public static class Application
    {
        static string dataPath;

        public static string persistentDataPath
        {
            get => dataPath ??= Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BulletHell")).FullName;
            // Unity's persistentDataPath is read-only; this stub adds a setter.
            set => dataPath = value;
        }

        public static int targetFrameRate { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable, starting at 320 by 180, while Unity's Screen.width and height are read-only
        /// and report the actual window.
        /// </summary>
        public static int width { get; set; } = 320;
        public static int height { get; set; } = 180;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    /// <summary>One Sprite per image file under Resources/ beside the build, named after the file.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Sprite[]> folders = new Dictionary<string, Sprite[]>();

        public static T Load<T>(string path) where T : Object
        {
            string name = Path.GetFileName(path);
            return LoadAll<T>(Path.GetDirectoryName(path)).FirstOrDefault(s => s.name == name);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.Trim('/');
            if (!folders.TryGetValue(path, out Sprite[] sprites))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                // Builds only Sprites, one per file, so asking for a type Sprite is not gives
                // nothing here. Unity loads any asset type from Resources.
                sprites = !Directory.Exists(folder) ? new Sprite[0] : Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => new Sprite { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
                folders[path] = sprites;
            }
            return sprites.OfType<T>().ToArray();
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal (Vector3 min, Vector3 max) WorldBox()
        {
            Vector3 scale = transform.lossyScale, c = transform.position + Vector3.Scale(center, scale), s = Vector3.Scale(size, scale);
            Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            return (c - half, c + half);
        }
    }

    public static class Physics
    {
        /// <summary>Nearest non-trigger box whose layer is in the mask; a box holding the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            Vector3 d = direction.normalized;
            if (d.magnitude == 0) return false;
            foreach (BoxCollider box in Host.Live<BoxCollider>())
            {
                // Trigger colliders are always skipped here, and only BoxCollider is tested.
                // Unity's default raycast also hits triggers and every collider shape.
                if (box.isTrigger || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                var (min, max) = box.WorldBox();
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                Vector3 normal = Vector3.zero;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    if (Math.Abs(d[axis]) < 1e-7f)
                    {
                        miss = origin[axis] < min[axis] || origin[axis] > max[axis];
                        continue;
                    }
                    float t1 = (min[axis] - origin[axis]) / d[axis], t2 = (max[axis] - origin[axis]) / d[axis];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near)
                    {
                        near = t1;
                        float sign = d[axis] > 0 ? -1 : 1;
                        normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
                    }
                    far = Math.Min(far, t2);
                }
                if (miss || near > far || near < 0 || near > maxDistance || near >= best) continue;
                best = near;
                hitInfo = new RaycastHit { point = origin + d * near, normal = normal };
            }
            return best < float.PositiveInfinity;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.pendingAsync = new AsyncOperation { scene = sceneName };
            return Host.pendingAsync;
        }

        public static Scene GetActiveScene() => new Scene { name = Host.scene };
    }
}
