// Stand-in for the game engine (not on these machines): the frame loop that the host drives. It calls the scripts'
// messages (Awake, Start, Update, LateUpdate), runs Invoke timers, destroys objects at the end of the frame and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static string pendingScene;

        /// <summary>The host builds the objects of the named scene; set by the host.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Seconds of one frame.</summary>
        public static float FrameStep = 1f / 30f;

        internal static void Register(GameObject go) { objects.Add(go); }
        public static IEnumerable<GameObject> Objects() { return objects.ToArray(); }

        /// <summary>Objects made between BeginBuild and EndBuild are awoken together at EndBuild, as a scene loads.</summary>
        public static void BeginBuild() { building++; }
        public static void EndBuild()
        {
            if (--building > 0) return;
            foreach (GameObject go in Objects()) if (!go.destroyed && go.activeInHierarchy) AwakeTree(go);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) AwakeOne(c);
            foreach (Transform child in go.transform) AwakeTree(child.gameObject);
        }
        internal static void AwakeOne(Component c)
        {
            if (building > 0 || !(c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            // Only Awake is sent when a behaviour wakes here, whereas Unity follows Awake with
            // OnEnable; in this stub Send is never given OnEnable or OnDisable.
            Send(mb, "Awake");
        }

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        static void Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = Message(mb.GetType(), name);
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Runs one frame: Start of new behaviours, Update, due Invokes, LateUpdate, then end-of-frame destroys and scene load.</summary>
        public static void Frame()
        {
            Time.Advance(FrameStep);
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in Objects())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed) live.Add(mb);
            foreach (MonoBehaviour mb in live) if (!mb.started && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
            // Unity also sends FixedUpdate on its fixed timestep, but this frame loop sends only
            // Start, Update and LateUpdate.
            foreach (MonoBehaviour mb in live) if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "Update");
            RunInvokes();
            foreach (MonoBehaviour mb in live) if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "LateUpdate");
            Input.EndFrame();
            EndOfFrame();
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.time > Time.time || !invokes.Remove(inv) || inv.target.destroyed) continue;
                MethodInfo m = null;
                for (Type t = inv.target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(inv.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                try { m.Invoke(inv.target, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        internal static void QueueInvoke(MonoBehaviour mb, string method, float delay) { invokes.Add((mb, method, Time.time + Math.Max(0f, delay))); }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method)); }

        internal static void QueueDestroy(Object obj, float time) { destroyQueue.Add((obj, time)); }

        static void EndOfFrame()
        {
            foreach (var d in destroyQueue.ToArray())
                if (d.time <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadSceneNow(s); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // A Transform passed here reaches the final branch and is only flagged destroyed while
            // staying on its object, whereas Unity refuses to destroy a Transform and logs an
            // error.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components) { c.destroyed = true; if (c is MonoBehaviour mb) Destroyed(mb); }
                go.destroyed = true;
                if (go.transform.parent_ != null) go.transform.parent_.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) Destroyed(mb);
            }
            else obj.destroyed = true;
        }

        /// <summary>A destroyed behaviour's Invokes go, and OnDestroy runs where it had woken.</summary>
        static void Destroyed(MonoBehaviour mb)
        {
            CancelInvoke(mb, null);
            if (mb.awoken) Send(mb, "OnDestroy");
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Destroys the current scene's objects (not those kept with DontDestroyOnLoad), has the host build the scene, then raises sceneLoaded.</summary>
        public static void LoadSceneNow(string name)
        {
            foreach (GameObject go in Objects())
                if (!go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            SceneManager.active = new SceneManagement.Scene(name);
            BeginBuild();
            try
            {
                if (SceneBuilder != null) SceneBuilder(name);
            }
            finally { EndBuild(); }
            SceneManager.RaiseLoaded(SceneManager.active);
        }

        /// <summary>Clears every object, timer and input state (a fresh start of the engine).</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects()) DestroyNow(go);
            objects.Clear(); destroyQueue.Clear(); invokes.Clear();
            building = 0; pendingScene = null;
            SceneManager.Clear();
            Time.Reset();
            Input.Clear();
        }

        // ---- Instantiate: copies the object tree with its components; references inside the tree point at the copies.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, map, parent);
            copy.name = src.name + "(Clone)";
            if (parent != null) { copy.transform.parent_ = parent; parent.children.Add(copy.transform); }
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            if (copy.activeInHierarchy) AwakeTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
        {
            building++;
            GameObject go = new GameObject(src.name);
            building--;
            go.tag = src.tag; go.layer = src.layer; go.activeSelf_ = src.activeSelf_;
            map[src] = go;
            if (src.transform is RectTransform srt)
            {
                RectTransform rt = new RectTransform { gameObject = go };
                go.components[0] = rt;
                go.transform = rt;
                rt.sizeDelta = srt.sizeDelta; rt.anchoredPosition = srt.anchoredPosition;
            }
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform)
            {
                GameObject cc = CopyTree(child.gameObject, map, null);
                cc.transform.parent_ = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only public fields are copied here, so a private field marked SerializeField
                    // keeps its initial value in the clone, whereas Unity's Instantiate copies it.
                    if (f.IsNotSerialized || f.IsInitOnly || !f.IsPublic) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (t.IsSerializable && !(v is Delegate))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized) f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            // Any other reference, such as a delegate or an instance of a non-serializable class,
            // is returned as is, so the clone shares it with the original; Unity does not
            // serialize such fields, so its clone keeps the field's initial value.
            return v;
        }
    }
}
