// Stand-in for the Unity engine's player loop. Not part of the engine's API: the start (and the
// tests) drive it: they build the scene and prefabs, step the frames and pass the device's input in.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static List<GameObject> sObjects = new List<GameObject>();
        static List<Routine> sRoutines = new List<Routine>();
        static List<Invocation> sInvokes = new List<Invocation>();
        static List<Object> sDestroyQueue = new List<Object>();
        static readonly MainThreadContext sContext = new MainThreadContext();
        static int sSuspendWake;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Drops every object and queued call and starts a fresh, empty scene on this thread.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray()) DestroyNow(go);
            sObjects.Clear(); sRoutines.Clear(); sInvokes.Clear(); sDestroyQueue.Clear();
            sContext.Clear();
            Resources.sAssets.Clear();
            Input.sPressed.Clear(); Input.sDown.Clear();
            UnityEngine.EventSystems.EventSystem.current = null;
            Time.time = 0; Time.deltaTime = 0;
            QuitRequested = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.sPath = null;
            SynchronizationContext.SetSynchronizationContext(sContext);
        }

        /// <summary>Objects made inside build wake only once it returns, as a loaded scene does.</summary>
        public static void BuildScene(Action build)
        {
            SynchronizationContext.SetSynchronizationContext(sContext);
            sSuspendWake++;
            try { build(); } finally { sSuspendWake--; }
            foreach (GameObject go in sObjects.ToArray()) if (go.transform.parent == null) Wake(go);
        }

        /// <summary>A prefab: an object outside the scene, never woken or updated, that Instantiate copies.
        /// Parent its children to it before adding their components.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.mIsAsset = true;
            return go;
        }

        /// <summary>The root objects of the scene, in the order they were made.</summary>
        public static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in LiveObjects()) if (go.transform.parent == null) roots.Add(go);
            return roots;
        }

        /// <summary>A press on a button, as the EventSystem passes it on: only while the EventSystem's object
        /// is active and the button is active, enabled and interactable.</summary>
        public static bool Click(UnityEngine.UI.Button button)
        {
            UnityEngine.EventSystems.EventSystem es = UnityEngine.EventSystems.EventSystem.current;
            if (es == null || !es.gameObject.activeInHierarchy || button == null) return false;
            if (!button.gameObject.activeInHierarchy || !button.enabled || !button.IsInteractable()) return false;
            es.SetSelectedGameObject(button.gameObject);
            button.onClick.Invoke();
            return true;
        }

        public static void PressKey(KeyCode key) { Input.sPressed.Add(key); }

        public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void SendApplicationQuit() { Broadcast("OnApplicationQuit"); }

        /// <summary>Runs one frame that lasts deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(sContext);
            // What input between frames destroyed goes first, as at the end of the frame that took the input.
            DestroyQueued();
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.sDown.Clear();
            Input.sDown.UnionWith(Input.sPressed);
            Input.sPressed.Clear();

            sContext.RunPending();

            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.mStarted && mb.enabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.mStarted = true;
                    CallByName(mb, "Start");
                }
            // Only Start and Update are sent each frame here. Unity also sends FixedUpdate and
            // LateUpdate, which this loop never calls.
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.mStarted && mb.enabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy)
                    CallByName(mb, "Update");

            foreach (Invocation inv in sInvokes.ToArray())
                if (inv.Due <= Time.time)
                {
                    sInvokes.Remove(inv);
                    if (!inv.Owner.mDestroyed) CallByName(inv.Owner, inv.Method);
                }

            // Suppose a routine is started in this frame's Start or Update and yields null. It is
            // resumed again in this same pass, so it steps twice in its first frame. Unity resumes
            // a yield of null only after the next frame's Update.
            foreach (Routine r in sRoutines.ToArray()) if (!r.EndOfFrame && r.Ready()) Resume(r);
            foreach (Routine r in sRoutines.ToArray()) if (r.EndOfFrame) { r.EndOfFrame = false; r.Wait = null; Resume(r); }

            DestroyQueued();
        }

        static void DestroyQueued()
        {
            Object[] queue = sDestroyQueue.ToArray();
            sDestroyQueue.Clear();
            foreach (Object o in queue) DestroyNow(o);
        }

        internal static void Register(GameObject go) { sObjects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in sObjects.ToArray())
                if (!go.mDestroyed && !go.IsAsset) yield return go;
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
                foreach (Component c in go.mComponents)
                    if (c is MonoBehaviour mb && mb.mAwoken) list.Add(mb);
            return list;
        }

        static void Broadcast(string method, params object[] args)
        {
            SynchronizationContext.SetSynchronizationContext(sContext);
            foreach (GameObject go in LiveObjects())
                foreach (Component c in go.mComponents.ToArray())
                    if (c is MonoBehaviour && c.mAwoken && !c.mDestroyed)
                    {
                        MethodInfo m = FindMethod(c.GetType(), method, args.Length);
                        if (m != null) Call(c, m, args);
                    }
        }

        /// <summary>Awake for every component of an active object not woken yet, the object's children too.</summary>
        internal static void Wake(GameObject go)
        {
            if (sSuspendWake > 0 || go.IsAsset || go.mDestroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.mComponents.ToArray())
                if (!c.mAwoken && !c.mDestroyed)
                {
                    c.mAwoken = true;
                    // Only Awake is sent when a component wakes here, and no OnEnable follows it.
                    // Unity sends OnEnable right after Awake to each enabled script.
                    CallByName(c, "Awake");
                }
            foreach (Transform child in go.transform.mChildren.ToArray()) Wake(child.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters) return m;
            return null;
        }

        static void CallByName(Component c, string method)
        {
            MethodInfo m = FindMethod(c.GetType(), method, 0);
            if (m != null) Call(c, m);
        }

        /// <summary>A script's exception is printed, as the engine's console would, and the frame goes on.</summary>
        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void QueueDestroy(Object obj) { if (!sDestroyQueue.Contains(obj)) sDestroyQueue.Add(obj); }

        static void DestroyNow(Object obj)
        {
            if (obj.mDestroyed) return;
            if (obj is Component c)
            {
                c.mDestroyed = true;
                // OnDestroy comes with no OnDisable before it. Unity sends OnDisable first to an
                // enabled script on an active object.
                if (c.mAwoken) CallByName(c, "OnDestroy");
                c.gameObject.mComponents.Remove(c);
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
                go.mDestroyed = true;
                // Each awoken component gets OnDestroy with no OnDisable first, unlike Unity,
                // which disables enabled scripts before destroying them.
                foreach (Component comp in go.mComponents.ToArray())
                {
                    comp.mDestroyed = true;
                    if (comp.mAwoken) CallByName(comp, "OnDestroy");
                }
                if (go.transform.mParent != null) go.transform.mParent.mChildren.Remove(go.transform);
                sObjects.Remove(go);
                return;
            }
            obj.mDestroyed = true;
        }

        // ---- Invoke and coroutines ----

        class Invocation { public MonoBehaviour Owner; public string Method; public float Due; }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            sInvokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + delay });
        }

        class Routine
        {
            public MonoBehaviour Owner; public IEnumerator Body; public object Wait; public float WaitUntil;
            public bool EndOfFrame; public Coroutine Handle;
            public bool Ready()
            {
                if (Wait is WaitForSeconds) return Time.time >= WaitUntil;
                if (Wait is AsyncOperation op) return op.isDone;
                if (Wait is Coroutine co) return co.mDone;
                // Any other yielded value counts as a one-frame wait, and that includes a yielded
                // IEnumerator. Unity runs a yielded IEnumerator as a nested coroutine and waits
                // for it to finish.
                return true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { Owner = owner, Body = body, Handle = new Coroutine() };
            sRoutines.Add(r);
            Resume(r);
            return r.Handle;
        }

        static void Resume(Routine r)
        {
            // An inactive or destroyed owner ends the routine silently, even on the first call
            // from StartCoroutine. Unity instead logs an error and does not start a coroutine on
            // an inactive object.
            if (r.Owner.mDestroyed || !r.Owner.gameObject.activeInHierarchy) { Finish(r); return; }
            bool more;
            try { more = r.Body.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { Finish(r); return; }
            r.Wait = r.Body.Current;
            if (r.Wait is WaitForSeconds w) r.WaitUntil = Time.time + w.mSeconds;
            r.EndOfFrame = r.Wait is WaitForEndOfFrame;
        }

        static void Finish(Routine r) { sRoutines.Remove(r); r.Handle.mDone = true; }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
            // Instantiate of an Object that is neither a GameObject nor a Component returns that
            // same instance here. Unity makes a copy of such objects too, a ScriptableObject for
            // example.
            if (source == null) return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            sSuspendWake++;
            GameObject copy;
            try
            {
                copy = CloneObject(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map);
            }
            finally { sSuspendWake--; }
            Wake(copy);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.mActiveSelf = source.mActiveSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.mComponents)
                if (!(c is Transform) && !c.mDestroyed) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.mChildren)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.mParent = copy.transform;
                copy.transform.mChildren.Add(childCopy.transform);
            }
            return copy;
        }

        // Copies the fields the engine would serialise: public or [SerializeField], of serialisable types.
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of arrays pass this check too, though Unity serialises
            // neither nested arrays nor nested lists.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Every struct passes here, and CopyValue copies a struct's value whole. Unity
            // serialises only its own built-in structs and structs marked Serializable, and only
            // their serialisable fields.
            return t.IsValueType || (t.IsClass && t.IsSerializable);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsValueType) return value;
            object instance = Activator.CreateInstance(t, true);
            CopyFields(value, instance, t, map);
            return instance;
        }

        // ---- The main thread's context: posted work runs at the start of the next frame ----

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> mQueue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) { mQueue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }

            public void Clear() { while (mQueue.TryDequeue(out _)) { } }

            public void RunPending()
            {
                int count = mQueue.Count;
                for (int i = 0; i < count && mQueue.TryDequeue(out KeyValuePair<SendOrPostCallback, object> work); i++)
                {
                    try { work.Key(work.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool mDone; }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool mDone;
        public bool isDone { get { return mDone; } }
    }
}
