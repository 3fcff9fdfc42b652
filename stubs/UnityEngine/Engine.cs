// Stand-in for the Unity engine's player loop. The host (example/ or a test) registers a builder
// for each scene, loads the first one and runs frames; this class calls the scripts' messages in
// Unity's order, runs coroutines, Invoke, physics steps, deferred Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static bool building;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static string pendingScene;
        static float fixedTime;

        /// <summary>The length of one frame, in unscaled seconds.</summary>
        public static float FrameTime = 0.02f;

        /// <summary>Raised each frame after coroutines, with the scaled delta time (tweens run on it).</summary>
        public static event Action<float> Tick;

        internal sealed class Invocation
        {
            public readonly MonoBehaviour target;
            public readonly string method;
            public float time;
            public readonly float repeat;
            public Invocation(MonoBehaviour target, string method, float time, float repeat)
            {
                this.target = target; this.method = method; this.time = time; this.repeat = repeat;
            }
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>A prefab: an asset that is never in the scene, only copied by Instantiate.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isAsset = true };

        /// <summary>Drops every object, timer and input, as a new player process would start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.isDestroyed = true;
                foreach (Component c in g.components) c.isDestroyed = true;
            }
            objects.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            fixedTime = 0f;
            Time.Reset();
            Input.Reset();
            SceneManager.ResetEvents();
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => g.IsLive).ToArray();

        static IEnumerable<MonoBehaviour> Running() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray())
                .OfType<MonoBehaviour>().Where(b => b.isEnabled && b.awoken).ToArray();

        /// <summary>Loads a scene at once (the first scene of the host).</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
                throw new ArgumentException("No builder is registered for scene " + name);
            Scene old = SceneManager.GetActiveScene();
            foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad))
                DestroyNow(g);
            SceneManager.active = new Scene(name);
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
                HierarchyActiveChanged(g, true);
            SceneManager.RaiseActiveSceneChanged(old, SceneManager.active);
        }

        internal static void RequestScene(string name) => pendingScene = name;

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-6f; t += FrameTime) Frame();
        }

        public static void Frame()
        {
            Time.Advance(FrameTime);
            foreach (MonoBehaviour b in Running())
            {
                if (b.started || !Alive(b)) continue;
                b.started = true;
                Call(b, "Start", null);
            }
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0f)
            {
                fixedTime -= Time.fixedDeltaTime;
                // Bodies take plain Euler steps with no collisions, and they move before
                // FixedUpdate runs. Unity runs FixedUpdate first and then its physics step, so a
                // velocity set in FixedUpdate moves a body one step later here than in Unity.
                foreach (Rigidbody2D body in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToArray())
                    body.Step(Time.fixedDeltaTime);
                foreach (MonoBehaviour b in Running()) if (Alive(b)) Call(b, "FixedUpdate", null);
            }
            foreach (MonoBehaviour b in Running()) if (Alive(b) && b.started) Call(b, "Update", null);
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.time > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
                if (i.target) Call(i.target, i.method, null); else invokes.Remove(i);
            }
            foreach (MonoBehaviour b in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.coroutines.Count > 0).ToArray())
            {
                foreach (Coroutine c in b.coroutines.ToArray()) if (!b.isDestroyed) c.Step();
                b.coroutines.RemoveAll(c => c.done);
            }
            Tick?.Invoke(Time.deltaTime);
            foreach (MonoBehaviour b in Running()) if (Alive(b) && b.started) Call(b, "LateUpdate", null);
            EndOfFrame();
        }

        static bool Alive(MonoBehaviour b) => !b.isDestroyed && b.isEnabled && b.gameObject.activeInHierarchy;

        static void EndOfFrame()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.time > Time.time) continue;
                destroyQueue.Remove(entry);
                if (entry.target is GameObject g) DestroyNow(g);
                else if (entry.target is Component c) DestroyComponent(c);
            }
            // Preferences are saved at the end of every frame here, while Unity writes them only
            // on PlayerPrefs.Save or when the application quits.
            PlayerPrefs.Save();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target == null) return;
            destroyQueue.Add((target, Time.time + delay));
        }

        static void DestroyNow(GameObject g)
        {
            if (g.isDestroyed) return;
            bool live = g.IsLive;
            if (g.activeInHierarchy && live) HierarchyActiveChanged(g, false);
            foreach (Transform t in g.transform.Subtree().Reverse())
            {
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c.awoken && live && c is MonoBehaviour) Call(c, "OnDestroy", null);
                    Forget(c);
                }
                t.gameObject.isDestroyed = true;
                objects.Remove(t.gameObject);
            }
            g.transform.parent?.children.Remove(g.transform);
        }

        static void DestroyComponent(Component c)
        {
            if (c.isDestroyed || c is Transform) return;
            if (c.awoken && c is Behaviour b && b.isEnabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable", null);
            if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy", null);
            Forget(c);
            c.gameObject.components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.isDestroyed = true;
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                invokes.RemoveAll(i => i.target == m);
            }
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (!(c is MonoBehaviour)) return;
            Call(c, "Awake", null);
            if (((Behaviour)c).isEnabled && !c.isDestroyed) Call(c, "OnEnable", null);
        }

        /// <summary>Awake/OnEnable or OnDisable for the part of a subtree whose activity changed.</summary>
        internal static void HierarchyActiveChanged(GameObject root, bool nowActive)
        {
            foreach (Transform t in root.transform.Subtree().ToArray())
            {
                bool reached = true;
                for (Transform x = t; x != root.transform; x = x.parent)
                    if (!x.gameObject.active) { reached = false; break; }
                if (!reached) continue;
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c.isDestroyed) continue;
                    if (nowActive)
                    {
                        if (!c.awoken) Awaken(c);
                        else if (c is MonoBehaviour m && m.isEnabled) Call(c, "OnEnable", null);
                    }
                    else if (c is MonoBehaviour m)
                    {
                        if (c.awoken && m.isEnabled) Call(c, "OnDisable", null);
                        m.StopAllCoroutines();
                    }
                }
            }
        }

        /// <summary>Calls a message by name (private ones and base classes' included); false when
        /// the class has none. An exception is logged and the loop goes on, as in Unity.</summary>
        internal static bool Call(Component c, string name, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), name, arg != null);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters).ToArray();
                found = candidates.FirstOrDefault(mi => mi.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
                if (found != null && found.GetParameters().Length == 1 && !withArg && !found.GetParameters()[0].HasDefaultValue) found = null;
            }
            methods[(type, name, withArg)] = found;
            return found;
        }

        /// <summary>Instantiate: copies the object's tree with its components and their serialized
        /// fields; references into the copied tree point at the copies.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform && from.GetType() == typeof(Transform)))
                        CopyFields(from, pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = position ?? source.transform.position;
                copy.transform.localRotation = rotation ?? source.transform.rotation;
            }
            finally { building = wasBuilding; }
            // While a scene builder runs, a copy gets no Awake or OnEnable until LoadScene
            // activates the scene's root objects after the build. Unity's Instantiate calls Awake
            // and OnEnable on an active copy at once.
            if (!building && copy.activeInHierarchy) HierarchyActiveChanged(copy, true);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            Transform t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            GameObject g = new GameObject(source.name, t) { tag = source.tag, active = source.active };
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null) t.SetParent(parent, false);
            map[source] = g;
            map[source.transform] = t;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray()) CloneTree(child.gameObject, t, map);
            return g;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
            {
                bool engineType = t.Namespace != null;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // This choice of fields differs from Unity's serializer. A public or
                    // [SerializeField] readonly field is copied here, though Unity skips readonly
                    // fields. In a class with a namespace every instance field is copied, private
                    // ones included, while Unity copies only a script's serialized fields.
                    bool serialized = engineType || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
                    if (serialized) f.SetValue(to, Remap(f.GetValue(from), map, 0));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    IList copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(Remap(item, map, depth + 1));
                    return copy;
            }
            Type type = value.GetType();
            // Only a [Serializable] class without a namespace is copied deeply. One with a
            // namespace stays shared by original and copy, and a null field stays null. Unity
            // gives the copy its own instance of any serializable class field, and a new empty one
            // in place of null.
            if (type.IsClass && type.Namespace == null && type.IsDefined(typeof(SerializableAttribute), false) && depth < 8)
            {
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                return copy;
            }
            // Any other value is passed over as is, so a reference such as a Dictionary ends up
            // shared between original and copy. Unity does not serialize dictionaries, so in Unity
            // the copy keeps the value its field initializer gives.
            return value;
        }
    }
}
