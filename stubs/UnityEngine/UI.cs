// Stand-in for the Unity engine's UI and event system: Text, Image, Button, Slider, InputField,
// their events holding the prefab's wiring as persistent calls, EventSystem and EventTrigger.
// Nothing is drawn; the start reads the components' state and clicks through Engine.Click.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>One wired call: target, method name and an optional fixed argument, copied with the prefab.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public int argumentMode;
        public int intArgument;
        public bool boolArgument;
        public Object objectArgument;

        internal void Invoke(object dynamicValue, bool hasValue)
        {
            if (target == null) return;
            object[] args = argumentMode == 1 ? new object[] { intArgument }
                : argumentMode == 2 ? new object[] { boolArgument }
                : argumentMode == 3 ? new object[] { objectArgument }
                : hasValue ? new object[] { dynamicValue } : new object[0];
            MethodInfo m = Engine.FindMethod(target.GetType(), methodName, args.Length);
            if (m == null && args.Length == 1 && argumentMode == 0) { args = new object[0]; m = Engine.FindMethod(target.GetType(), methodName, 0); }
            if (m == null) { Debug.LogError("No method " + methodName + " on " + target.GetType().Name); return; }
            Engine.Call(target, m, args);
        }
    }

    [Serializable]
    public class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_Calls = new List<PersistentCall>();

        /// <summary>Not part of the engine's API: the start wires its prefabs with these, as the editor would.</summary>
        public void AddPersistentCall(Object target, string methodName) { Add(target, methodName, 0, 0, false, null); }
        public void AddPersistentCall(Object target, string methodName, int argument) { Add(target, methodName, 1, argument, false, null); }
        public void AddPersistentCall(Object target, string methodName, bool argument) { Add(target, methodName, 2, 0, argument, null); }
        public void AddPersistentCall(Object target, string methodName, Object argument) { Add(target, methodName, 3, 0, false, argument); }

        void Add(Object target, string methodName, int mode, int i, bool b, Object o)
        {
            m_Calls.Add(new PersistentCall { target = target, methodName = methodName, argumentMode = mode, intArgument = i, boolArgument = b, objectArgument = o });
        }

        protected void InvokeCalls(object value, bool hasValue)
        {
            foreach (PersistentCall call in m_Calls.ToArray()) call.Invoke(value, hasValue);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() { InvokeCalls(null, false); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 value) { InvokeCalls(value, true); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = string.Empty;
        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); } }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Reads only the flag here; Unity also returns false when an enclosing CanvasGroup blocks
        /// interaction.
        /// </summary>
        public bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        // The value stays between the bounds; a change is told to the wired handlers.
        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (clamped == m_Value) return;
            m_Value = clamped;
            m_OnValueChanged.Invoke(clamped);
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped here, while Unity's event data keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        /// <summary>The scene's event system, kept also while its object is inactive.</summary>
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void Awake() { current = this; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            GameObject previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            BaseEventData data = new BaseEventData(this);
            if (previous != null) foreach (EventTrigger t in previous.GetComponents<EventTrigger>()) t.OnDeselect(data);
            // Only EventTrigger components hear the change here, while Unity sends select and
            // deselect to every component that handles those events.
            if (selected != null) foreach (EventTrigger t in selected.GetComponents<EventTrigger>()) t.OnSelect(data);
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// These do nothing here, unlike Unity, where EventTrigger runs the handlers wired for
        /// select or deselect.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
