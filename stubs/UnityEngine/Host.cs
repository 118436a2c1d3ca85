// Stand-in for the Unity engine's player loop (not Unity's code): the host that loads the scenes an
// outside program registers, runs frames of 1/60 s, calls the scripts' callbacks by name, and takes
// input for the next frame. One host per process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal record Call(MonoBehaviour owner, string method, float due);

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        // The components of active scene objects, in creation order: what callbacks, rendering and
        // physics go through, so that thousands of pooled objects cost nothing while inactive.
        static readonly SortedSet<Component> live = new SortedSet<Component>(Comparer<Component>.Create((a, b) => a.id.CompareTo(b.id)));
        static long lastId;
        static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Call> invokes = new List<Call>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static bool building, endOfFrame;
        internal static string scene, pendingScene;
        internal static AsyncOperation pendingAsync;
        internal static double time, levelLoadTime;
        internal static HashSet<string> pressed = new HashSet<string>();
        internal static readonly Dictionary<string, float> held = new Dictionary<string, float>();
        internal static string typed = "";
        static HashSet<string> pressNext = new HashSet<string>();
        static string typeNext = "";

        public static int frameCount { get; private set; }
        public static string activeScene => scene;

        /// <summary>Registers the method that builds a scene's objects under the scene's name.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Marks an object and its children as a prefab: outside the scene, no callbacks.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject g in Tree(go)) g.prefab = true;
            Refresh(go);
            return go;
        }

        /// <summary>Live components of a type in the loaded scene, in creation order.</summary>
        public static IEnumerable<T> Live<T>() => live.OfType<T>();

        public static void Press(string button) => pressNext.Add(button);

        public static void Hold(string name, float value)
        {
            if (value == 0) held.Remove(name); else held[name] = value;
        }

        public static void Type(string text)
        {
            foreach (char c in text)
            {
                typeNext = c.ToString();
                Frame();
            }
        }

        /// <summary>Runs the pending Starts, then selects and clicks the active and interactable button or toggle of that name.</summary>
        public static bool Click(string name)
        {
            Starts();
            Selectable target = Live<Selectable>().FirstOrDefault(s => s.name == name && s.interactable && (s is Button || s is Toggle));
            if (target == null) return false;
            Safe(() =>
            {
                target.Select();
                if (target is Button button) button.onClick.Invoke(); else ((Toggle)target).isOn = !((Toggle)target).isOn;
            });
            Frame();
            return true;
        }

        public static bool Hover(string name)
        {
            Starts();
            IPointerEnterHandler[] handlers = Live<Component>().Where(c => c.name == name).SelectMany(c => c.GetComponents<IPointerEnterHandler>()).Distinct().ToArray();
            if (handlers.Length == 0) return false;
            Safe(() => { foreach (IPointerEnterHandler h in handlers) h.OnPointerEnter(new PointerEventData()); });
            Frame();
            return true;
        }

        public static bool Slide(string name, float value)
        {
            Starts();
            Slider slider = Live<Slider>().FirstOrDefault(s => s.name == name);
            if (slider == null) return false;
            Safe(() => slider.value = value);
            Frame();
            return true;
        }

        /// <summary>Loads a scene at once: what the engine does with the first scene.</summary>
        public static void Load(string name)
        {
            foreach (GameObject go in objects.Where(o => !Root(o).keep).ToList()) DestroyNow(go);
            Sweep();
            scene = name;
            levelLoadTime = time;
            pendingScene = null;
            pendingAsync = null;
            building = true;
            scenes[name]();
            building = false;
            foreach (MonoBehaviour b in pendingAwake.ToList()) if (!b.destroyed && !b.gameObject.prefab && b.gameObject.activeInHierarchy) Awake(b);
            pendingAwake.Clear();
        }

        /// <summary>OnApplicationQuit on every live behaviour.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in objects.Where(o => !o.prefab).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList()) Send(b, "OnApplicationQuit");
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Frame()
        {
            frameCount++;
            pressed = pressNext;
            pressNext = new HashSet<string>();
            typed = typeNext;
            typeNext = "";
            InputField field = EventSystem.current ? EventSystem.current.currentSelectedGameObject?.GetComponent<InputField>() : null;
            if (field && typed.Length > 0) field.text += typed;

            List<MonoBehaviour> all = live.OfType<MonoBehaviour>().ToList();
            Starts(all);
            foreach (MonoBehaviour b in all)
                if (b.started && Live(b)) Send(b, "Update");

            foreach (Call call in invokes.Where(c => c.due <= Time.time).ToList())
            {
                if (!invokes.Remove(call) || call.owner.destroyed) continue;
                Send(call.owner, call.method);
            }

            // Trigger callbacks run here after Update and Invoke, once per frame; Unity sends them
            // from its physics step, which comes before Update. Only OnTriggerEnter and
            // OnTriggerExit are sent, never OnTriggerStay.
            Triggers();
            StepRoutines();

            foreach (Camera cam in Live<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToList())
            {
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>()) if (Live(b)) Send(b, "OnPreRender");
                cam.Render();
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>()) if (Live(b)) Send(b, "OnPostRender");
            }

            GUI.labels.Clear();
            // OnGUI is sent once per frame here; Unity calls it several times per frame, once for
            // each GUI event such as layout, repaint and input.
            foreach (MonoBehaviour b in all) if (b.started && Live(b)) Send(b, "OnGUI");

            endOfFrame = true;
            StepRoutines();
            endOfFrame = false;

            // Destroyed objects go away only at the very end of the frame, after rendering, OnGUI
            // and the end-of-frame coroutines. Unity removes them after the current Update loop,
            // before rendering. No OnDisable or OnDestroy is sent to the behaviours of destroyed
            // objects, unlike in Unity.
            foreach (Object o in toDestroy.ToList())
            {
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c && !c.destroyed) { c.destroyed = true; c.gameObject.components.Remove(c); live.Remove(c); }
            }
            if (toDestroy.Count > 0) Sweep();
            toDestroy.Clear();

            // An async load reports progress 0.9 after its first frame, and the scene switches at
            // the end of the next frame if activation is allowed. In Unity, progress rises as the
            // loading actually proceeds.
            if (pendingAsync != null)
            {
                if (pendingAsync.progress >= 0.9f && pendingAsync.allowSceneActivation) pendingScene = pendingAsync.scene;
                pendingAsync.progress = 0.9f;
            }
            if (pendingScene != null) Load(pendingScene);
            // Time advances by a fixed 1/60 s on each Frame call, however much real time passes,
            // so 60 frames move Time.time forward by about 1.0; Unity advances it by the measured
            // length of each frame.
            time += 1.0 / 60.0;
        }

        /// <summary>The pending Start calls, which the engine runs before a frame's input is handled.</summary>
        static void Starts() => Starts(live.OfType<MonoBehaviour>().ToList());

        static void Starts(List<MonoBehaviour> all)
        {
            foreach (MonoBehaviour b in all)
                if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && !b.gameObject.prefab && b.gameObject.activeInHierarchy;

        static void Safe(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Calls a callback found by name (private ones too); an exception is logged and the frame goes on.</summary>
        static void Send(MonoBehaviour b, string method, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                methods[(type, method)] = info;
            }
            if (info != null) Safe(() => info.Invoke(b, args));
        }

        static void Awake(MonoBehaviour b)
        {
            if (building) { pendingAwake.Add(b); return; }
            b.awoken = true;
            Send(b, "Awake");
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            c.id = ++lastId;
            go.components.Add(c);
            if (!go.prefab && go.activeInHierarchy) live.Add(c);
        }

        /// <summary>Puts the components of an object and its children in or out of the live set.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (GameObject g in Tree(go))
            {
                bool on = !g.destroyed && !g.prefab && g.activeInHierarchy;
                foreach (Component c in g.components) if (on) live.Add(c); else live.Remove(c);
            }
        }

        static GameObject Root(GameObject go) => go.transform.parentTransform == null ? go : Root(go.transform.parentTransform.gameObject);

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                Transform old = go.transform;
                (t.localPosition, t.localRotation, t.localScale, t.parentTransform) = (old.localPosition, old.localRotation, old.localScale, old.parentTransform);
                if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
                foreach (Transform child in old.children) child.parentTransform = t;
                t.children.AddRange(old.children);
                old.destroyed = true;
                live.Remove(old);
                go.components[0] = t;
                t.gameObject = go;
                t.id = ++lastId;
                Refresh(go);
                return t;
            }
            Attach(go, c);
            if (c is MonoBehaviour b && !go.prefab && go.activeInHierarchy) Awake(b);
            return c;
        }

        static IEnumerable<GameObject> Tree(GameObject go) => new[] { go }.Concat(go.transform.children.SelectMany(c => Tree(c.gameObject)));

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.prefab || wasActive == go.activeInHierarchy) return;
            Refresh(go);
            foreach (GameObject g in Tree(go).ToList())
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (wasActive) StopCoroutines(b);
                    else if (!b.awoken && g.activeInHierarchy) Awake(b);
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in routines) if (c.owner == (object)owner) c.dead = true;
        }

        static void StepRoutines()
        {
            foreach (Coroutine c in routines.ToList())
                if (!c.dead && c.endOfFrame == endOfFrame && c.afterFrame < frameCount && c.due <= time) Step(c);
            routines.RemoveAll(c => c.dead);
        }

        static void Step(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.dead = true; return; }
            bool more = false;
            Safe(() => more = c.routine.MoveNext());
            if (!more) { c.dead = true; return; }
            // Any yielded value other than WaitForSeconds or WaitForEndOfFrame, including a
            // Coroutine or an AsyncOperation, only waits until the next frame. Unity would wait
            // for that coroutine to finish or for that operation to complete.
            object wait = c.routine.Current;
            c.afterFrame = frameCount;
            c.endOfFrame = wait is WaitForEndOfFrame;
            if (c.endOfFrame && !endOfFrame) c.afterFrame = frameCount - 1;
            c.due = wait is WaitForSeconds w ? time + w.seconds : 0;
        }

        static void Triggers()
        {
            List<Collider> colliders = Live<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Only pairs of BoxColliders are tested, by comparing their min and max
                    // corners axis by axis. Neither side needs a Rigidbody, although Unity sends
                    // trigger messages only when one of the two colliders has one.
                    if (!(colliders[i].isTrigger || colliders[j].isTrigger) || !(colliders[i] is BoxCollider a) || !(colliders[j] is BoxCollider b)) continue;
                    var (aMin, aMax) = a.WorldBox();
                    var (bMin, bMax) = b.WorldBox();
                    if (aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z) now.Add((a, b));
                }
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList()) Touch(a, b, "OnTriggerEnter");
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)).ToList())
                if (colliders.Contains(a) && colliders.Contains(b)) Touch(a, b, "OnTriggerExit");
            contacts = now;
        }

        static void Touch(Collider a, Collider b, string method)
        {
            foreach (MonoBehaviour m in a.GetComponents<MonoBehaviour>()) if (Live(m)) Send(m, method, b);
            foreach (MonoBehaviour m in b.GetComponents<MonoBehaviour>()) if (Live(m)) Send(m, method, a);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject || obj is Component) toDestroy.Add(obj);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (GameObject g in Tree(go).ToList())
            {
                g.destroyed = true;
                foreach (Component c in g.components) { c.destroyed = true; live.Remove(c); }
            }
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
        }

        static void Sweep()
        {
            objects.RemoveAll(o => o.destroyed);
            routines.RemoveAll(c => c.owner.destroyed);
            invokes.RemoveAll(c => c.owner.destroyed);
        }

        /// <summary>Clones the whole hierarchy; references inside it point to the clone's counterparts.</summary>
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            Refresh(root);
            foreach (GameObject g in Tree(root))
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>())
                    if (g.activeInHierarchy) Awake(b);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The clone keeps the source's name. Unity's Instantiate appends "(Clone)" to it.
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.parentTransform = parent;
            parent?.children.Add(go.transform);
            (go.transform.localPosition, go.transform.localRotation, go.transform.localScale) = (source.transform.localPosition, source.transform.localRotation, source.transform.localScale);
            foreach (Component c in source.components.Skip(1)) Attach(go, (Component)(map[c] = (Component)Activator.CreateInstance(c.GetType(), true)));
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            if (!fields.TryGetValue(from.GetType(), out FieldInfo[] list))
            {
                var found = new List<FieldInfo>();
                for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fields[from.GetType()] = list = found.ToArray();
            }
            // Every instance field is copied, whether private, non-serialized or serialized.
            // References to objects outside the clone are shared, and arrays and generic lists are
            // copied only one level deep. Unity copies only serialized fields and deep-copies
            // serializable classes, so non-serialized fields start at their defaults.
            foreach (FieldInfo f in list)
            {
                object value = f.GetValue(from);
                if (value is Object o && map.TryGetValue(o, out Object inside)) value = inside;
                else if (value is Array array) value = array.Clone();
                else if (value is IList && value.GetType().IsGenericType) value = Activator.CreateInstance(value.GetType(), value);
                f.SetValue(to, value);
            }
        }
    }
}
