// Stand-in for the Unity player loop (DESIGN.md, host model): scene loading, Awake/Start/Update,
// coroutines, Destroy, Instantiate and the frame. EngineHost's public members are the ones Unity
// lacks (HOST ONLY): the scene registry, one frame, input injection, the data path, the version.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Stack<IEnumerator>> routines = new List<Stack<IEnumerator>>();
        static readonly List<MonoBehaviour> routineOwners = new List<MonoBehaviour>();
        static bool loading, inFrame;
        static int startedThisFrame;
        static string pendingScene;
        internal static float scroll;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static string dataPath = Path.Combine(AppContext.BaseDirectory, "Data");

        // ---- HOST ONLY: members Unity lacks, used by example/ and tests/ ----

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;
        public static string DataPath { set => dataPath = value; }
        public static string Version { set => Application.version = value; }
        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> Objects => objects;
        public static void KeyDown(KeyCode key) => keysDown.Add(key);
        public static void Scroll(float delta) => scroll = delta;
        public static void PointerPress(Vector2 p) => InputSystem.Pointer.current.Set(p, true);
        public static void PointerMove(Vector2 p) => InputSystem.Pointer.current.Set(p, InputSystem.Pointer.current.press.isPressed);
        public static void PointerRelease() => InputSystem.Pointer.current.Set(InputSystem.Pointer.current.position.ReadValue(), false);

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.FloorToInt(seconds * 60f + 0.5f); i++) Frame();
        }

        // A fresh engine for each test: no objects, time at zero, no listeners.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            pendingDestroy.Clear();
            routines.Clear();
            routineOwners.Clear();
            startedThisFrame = 0;
            pendingScene = null;
            Time.time = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            SceneManager.ClearListeners();
            Localization.Settings.LocalizationSettings.Clear();
            InputSystem.Pointer.current = new InputSystem.Pointer();
            QuitRequested = false;
            scroll = 0;
            keysDown.Clear();
        }

        // One frame at 60 a second: Start, Update, coroutines, engine parts, then Destroy.
        public static void Frame()
        {
            inFrame = true;
            // Each frame takes a fixed sixtieth of a second times timeScale, unlike Unity, where
            // deltaTime follows real frame time.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            var all = new List<Component>();
            foreach (GameObject go in objects.ToArray()) all.AddRange(go.components);
            foreach (Component c in all)
                if (c is MonoBehaviour mb && Live(mb) && mb.awoken && !mb.started && mb.enabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            // Only Start and Update are sent here; Unity also sends FixedUpdate and LateUpdate in
            // its loop.
            foreach (Component c in all)
                if (c is MonoBehaviour mb && Live(mb) && mb.started && mb.enabled) Call(mb, "Update");
            // Coroutines started in this frame wait for the next one.
            for (int i = 0, count = routines.Count - startedThisFrame; i < count; i++)
            {
                if (Live(routineOwners[i]) && Advance(routines[i])) continue;
                routines.RemoveAt(i);
                routineOwners.RemoveAt(i--);
                count--;
            }
            startedThisFrame = 0;
            foreach (Component c in all)
                if (Live(c)) c.Tick();
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            scroll = 0;
            keysDown.Clear();
            InputSystem.Pointer.current.EndFrame();
            inFrame = false;
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        // ---- the engine's own part ----

        static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static void LoadScene(string name)
        {
            if (inFrame)
            {
                pendingScene = name;
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.persistent && go.transform.parent == null) DestroyNow(go);
            loading = true;
            // An unregistered name throws KeyNotFoundException here, where Unity logs an error
            // instead.
            try { scenes[name](); }
            finally { loading = false; }
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) Awake(c);
            SceneManager.RaiseSceneLoaded(new Scene(name));
        }

        internal static void AwakeTree(GameObject go)
        {
            if (loading || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Awake(c);
            foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        static void Awake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour mb) Call(mb, "Awake");
        }

        // Calls a message method by name, as Unity does; exceptions go to the console and the loop goes on.
        internal static void Call(MonoBehaviour mb, string method)
        {
            // Looked up once a type, not every frame.
            if (!messages.TryGetValue((mb.GetType(), method), out MethodInfo m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(mb.GetType(), method)] = m;
            }
            if (m == null) return;
            try
            {
                // Any message returning IEnumerator starts a coroutine, Awake included, unlike
                // Unity, where Awake cannot be a coroutine.
                if (m.Invoke(mb, null) is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal static void Send(GameObject go, string method)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Call(mb, method);
        }

        internal static void Quit()
        {
            foreach (GameObject go in objects.ToArray()) Send(go, "OnApplicationQuit");
            QuitRequested = true;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (!Advance(stack)) return;
            routines.Add(stack);
            routineOwners.Add(owner);
            if (inFrame) startedThisFrame++;
        }

        // Runs a coroutine to its next yield; false when it has ended. A yielded IEnumerator (an
        // operation) runs at once as a nested routine, so a done one goes straight on; anything
        // else waits one frame.
        static bool Advance(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    return false;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                return true;
            }
            return false;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // No OnDestroy is sent for a destroyed component or object here, unlike Unity.
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            if (obj is not GameObject go) { obj.destroyed = true; return; }  // an asset, such as a Mesh
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            foreach (Component comp in go.components) comp.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        // A null public or [SerializeField] field of a [Serializable] class gets a new instance, as
        // Unity's serializer leaves it.
        internal static void InitSerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null && ft.IsClass && !ft.IsArray
                        && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        // Copies the object tree: name + " (Clone)", tag, activeSelf, local transform, each component
        // with its field values, references into the copied tree pointing at the copy.
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + " (Clone)";
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform))
                    for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (f.GetValue(c) is Object r && map.TryGetValue(r, out Object mapped)) f.SetValue(c, mapped);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            else copy.transform.SetParent(parent, false);
            loading = wasLoading;
            AwakeTree(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.active = source.active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rt) ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone is shallow, so a list or array field stays shared with the
                // original, unlike Unity, which gives the clone its own copy of serialized data.
                var cc = (Component)c.CloneObject();
                cc.awoken = cc.started = false;
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }
}
