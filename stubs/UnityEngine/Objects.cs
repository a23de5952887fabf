// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and ScriptableObject, holding only what the scripts and the start use.
// It renders nothing; Engine runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public class Object
    {
        internal bool mDestroyed;
        string mName = string.Empty;

        public virtual string name { get { return mName; } set { mName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }
        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.QueueDestroy(obj); }
        /// <summary>
        /// The body is empty, while Unity marks the object to survive scene loads. No scene is
        /// loaded here, so nothing is lost.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.mComponents)
                        if (c is T t) return t;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        readonly Transform mTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            Engine.Register(this);
        }

        public Transform transform { get { return mTransform; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
        }
        internal bool IsAsset { get { return mTransform.parent == null ? mIsAsset : mTransform.parent.gameObject.IsAsset; } }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            // Turning an object off only clears the flag, where Unity would also call OnDisable on
            // its behaviours.
            mActiveSelf = value;
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            if (activeInHierarchy) Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents) if (!c.mDestroyed && c is T t) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents) if (!c.mDestroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in mTransform.mChildren)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, 0);
                if (m == null || !(c is MonoBehaviour)) continue;
                received = true;
                Engine.Call(c, m);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Names are compared whole, so a path such as a/b matches no object here, while Unity
            // walks such a path down the hierarchy.
            foreach (GameObject go in Engine.LiveObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        /// <summary>
        /// Only the flag changes, where Unity also calls OnEnable or OnDisable when the value
        /// flips.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalEulerAngles;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value); } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = newParent;
            if (newParent != null) newParent.mChildren.Add(this);
            if (worldPositionStays) position = world;
            if (!wasActive && gameObject.activeInHierarchy) Engine.Wake(gameObject);
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 position
        {
            // The parent's position is simply added, ignoring its rotation and scale, unlike
            // Unity. With a parent at (1,0,0) scaled by 2 and a child at local (1,0,0), this gives
            // (2,0,0) where Unity gives (3,0,0).
            get { return mParent == null ? m_LocalPosition : mParent.position + m_LocalPosition; }
            set { m_LocalPosition = mParent == null ? value : value - mParent.position; }
        }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return Quaternion.Normalize(m_LocalEulerAngles); } set { m_LocalEulerAngles = value; } }
        public Vector3 eulerAngles
        {
            // Parent and local Euler angles are added and wrapped, while Unity composes the two
            // rotations. The two agree only when both turn about a single shared axis.
            get { return Quaternion.Normalize(mParent == null ? m_LocalEulerAngles : mParent.eulerAngles + m_LocalEulerAngles); }
            set { m_LocalEulerAngles = mParent == null ? value : value - mParent.eulerAngles; }
        }
        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
            set { eulerAngles = value.eulerAngles; }
        }
    }
}
