// Stand-in for the Unity engine: the host side (not Unity's API) that builds scenes, runs frames and prints what a
// player would see and hear; it also drives the script lifecycle (Awake, OnEnable, Start, updates, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private sealed class InvokeTimer
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        public static TextWriter Out = Console.Out;

        /// <summary>Every exception a script threw (Unity logs it and goes on).</summary>
        public static readonly List<string> errors = new List<string>();

        public static int frameCount { get; private set; }
        public static bool quit { get; private set; }
        public static string sceneName { get; private set; }

        internal static bool building;
        internal static string pendingScene;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Behaviour> _pendingAwake = new List<Behaviour>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeTimer> _invokes = new List<InvokeTimer>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly List<string> _sceneOrder = new List<string>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Print(string text)
        {
            if (building) return;
            Out.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) + " " + text);
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!_scenes.ContainsKey(name)) _sceneOrder.Add(name);
            _scenes[name] = build;
        }

        /// <summary>Swaps scenes now: the old scene's objects go (but those kept with DontDestroyOnLoad), the
        /// builder runs, then Awake and OnEnable in the order the components were added, then OnLevelWasLoaded.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build)) throw new InvalidOperationException("no scene named " + name);
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            sceneName = name;
            Print("scene: " + name);
            building = true;
            try { build(); }
            finally { building = false; }
            Behaviour[] pending = _pendingAwake.ToArray();
            _pendingAwake.Clear();
            foreach (Behaviour b in pending)
                if (IsScene(b.gameObject) && !b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
            int level = _sceneOrder.IndexOf(name);
            // The level argument is the scene's place in the order RegisterScene first saw it, not
            // the build-settings index that Unity passes to OnLevelWasLoaded.
            foreach (Behaviour b in Live<Behaviour>()) Send(b, "OnLevelWasLoaded", level);
        }

        /// <summary>One frame: Start, FixedUpdate, physics, Update, stand-ins, coroutines and Invoke, LateUpdate,
        /// Destroys, input edges, a pending scene load.</summary>
        public static void Step()
        {
            foreach (Behaviour b in Live<Behaviour>())
            {
                if (b.awoken && !b.started && b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start", null);
                }
            }
            // FixedUpdate and the physics step run exactly once per Step, whatever the frame time.
            // Unity instead runs as many fixed steps as the fixed timestep fits into the elapsed
            // time, which can be none or several.
            Call("FixedUpdate");
            Physics.Step();
            Call("Update");
            foreach (Component c in Live<Component>())
                if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabledFlag)) c.EngineUpdate();
            RunCoroutines();
            RunInvokes();
            Call("LateUpdate");
            FlushDestroys();
            Input.EndFrame();
            XboxCtrlrInput.XCI.EndFrame();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
            frameCount++;
        }

        /// <summary>Takes the object and its children out of the scene: no lifecycle calls, not found by Find.</summary>
        public static void MakePrefab(GameObject go)
        {
            _objects.Remove(go);
            go.isPrefab = true;
            _pendingAwake.RemoveAll(b => b.gameObject == go);
            foreach (Transform child in go.transform.children.ToArray()) MakePrefab(child.gameObject);
        }

        /// <summary>Drops every object and timer and starts the clock, the random numbers and the input afresh.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray()) MarkDestroyed(go);
            _objects.Clear();
            _pendingAwake.Clear();
            _destroyQueue.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            errors.Clear();
            frameCount = 0;
            quit = false;
            building = false;
            pendingScene = null;
            sceneName = null;
            Application.platform = RuntimePlatform.WindowsPlayer;
            // The generator gets the same seed on every Reset, so runs repeat. Unity's Random
            // starts from a seed that varies between runs.
            Random.InitState(12345);
            Input.Reset();
            XboxCtrlrInput.XCI.Reset();
            Physics.Reset();
            EventSystems.EventSystem.current = null;
        }

        internal static void Quit()
        {
            // Only OnApplicationQuit is sent here. Unity also follows quitting with OnDisable and
            // OnDestroy on the scripts still alive.
            foreach (Behaviour b in Live<Behaviour>()) Send(b, "OnApplicationQuit", null);
            quit = true;
            Print("quit");
        }

        internal static bool IsScene(GameObject go)
        {
            return !ReferenceEquals(go, null) && !go.destroyed && !go.isPrefab;
        }

        internal static IReadOnlyList<GameObject> SceneObjects()
        {
            return _objects;
        }

        /// <summary>The live scene objects, active or not (a copy, for the host program).</summary>
        public static IEnumerable<GameObject> Objects
        {
            get { return _objects.ToArray(); }
        }

        /// <summary>Components of type T on active scene objects, whatever their enabled state.</summary>
        internal static List<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && c is T t) list.Add(t);
            }
            return list;
        }

        internal static void Add(GameObject go)
        {
            _objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b) || !IsScene(c.gameObject)) return;
            if (building) _pendingAwake.Add(b);
            else if (c.gameObject.activeInHierarchy) Wake(b);
        }

        private static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake", null);
            }
            if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!IsScene(go) || building) return;
            if (nowActive) Activate(go);
            else Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !b.destroyed) Wake(b);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.awoken && b.enabledFlag && !b.destroyed) Send(b, "OnDisable", null);
            foreach (Coroutine co in _coroutines)
                if (co.owner.gameObject == go) co.done = true;
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        /// <summary>
        /// Neither this nor DestroyNow ever sends OnDestroy. Unity calls it on every destroyed
        /// script that had been awoken.
        /// </summary>
        private static void FlushDestroys()
        {
            Object[] queue = _destroyQueue.ToArray();
            _destroyQueue.Clear();
            foreach (Object obj in queue)
            {
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c)
                {
                    if (c is Behaviour b && b.awoken && b.enabledFlag && IsScene(c.gameObject) && c.gameObject.activeInHierarchy)
                        Send(b, "OnDisable", null);
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
                else obj.destroyed = true;
            }
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (IsScene(go) && go.activeInHierarchy) Deactivate(go);
            go.transform.Detach();
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            _objects.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
        }

        private static void Call(string message)
        {
            foreach (Behaviour b in Live<Behaviour>())
                if (b.started && b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message, null);
        }

        internal static void Run(Coroutine coroutine)
        {
            try { coroutine.Advance(); }
            catch (Exception e)
            {
                coroutine.done = true;
                Report(coroutine.owner.GetType().Name + " coroutine", e);
            }
            if (!coroutine.done) _coroutines.Add(coroutine);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (c.lastFrame >= frameCount) continue;
                try { c.Advance(); }
                catch (Exception e)
                {
                    c.done = true;
                    Report(c.owner.GetType().Name + " coroutine", e);
                }
            }
            _coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            _invokes.Add(new InvokeTimer { owner = owner, method = method, due = Time.time + delay });
        }

        private static void RunInvokes()
        {
            List<InvokeTimer> due = _invokes.FindAll(t => t.due <= Time.time + 0.0001f);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (InvokeTimer t in due)
            {
                _invokes.Remove(t);
                if (!t.owner.destroyed) Send(t.owner, t.method, null);
            }
        }

        /// <summary>Calls OnTriggerEnter and the like on every script of the object that has it.</summary>
        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Send(b, message, arg);
        }

        /// <summary>Unity's messages are found by name whatever their access.</summary>
        internal static void Send(Behaviour b, string message, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Report(b.GetType().Name + "." + message, e.InnerException); }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (_methods.TryGetValue((type, name), out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            _methods[(type, name)] = found;
            return found;
        }

        private static void Report(string where, Exception e)
        {
            errors.Add(where + ": " + e);
            string at = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
            Print("error: " + where + ": " + e.GetType().Name + ": " + e.Message + at);
        }

        /// <summary>Copies a GameObject (or a component's GameObject) with its children and components; references
        /// inside the copied tree point at the copies. Scripts get their serialized fields, stand-ins all their state.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject copy = CloneTree(source, map, pairs);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = rotation ?? source.transform.rotation;
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (building)
            {
                foreach (var (_, to) in pairs)
                    if (to is Behaviour b) _pendingAwake.Add(b);
            }
            else if (copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActiveRaw(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(copy);
                copy.components.Add(n);
                if (c is Behaviour cb) ((Behaviour)n).enabledFlag = cb.enabledFlag;
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParentRaw(copy.transform);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Host).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !standIn) continue;
                    if (!standIn && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Serialized(f.FieldType))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static bool Serialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == typeof(Host).Assembly;
            // Nested containers pass too: an int[][], a multidimensional array or a
            // List<List<int>> field is copied, though Unity's serializer skips them.
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            // A null field stays null in the copy. On Instantiate, Unity's serializer gives a null
            // field of a [Serializable] class a fresh default instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(Remap(item, map));
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
                return Activator.CreateInstance(t, value);
            if (t.IsClass && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
