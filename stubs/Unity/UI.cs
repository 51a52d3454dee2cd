// Stand-in for Unity's events, UI controls and EventSystems (UnityEngine.Events, UnityEngine.UI,
// UnityEngine.EventSystems). Not Unity: controls hold their state and raise their events; the start
// stands in for the pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Persistent calls are what the inspector wires (copied, with their targets, by Instantiate);
    /// runtime listeners come from AddListener and stay with their event.</summary>
    public abstract class UnityEventBase {
        readonly List<Delegate> persistent = new List<Delegate>();
        readonly List<Delegate> runtime = new List<Delegate>();

        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        protected void AddDelegate(Delegate d, bool isPersistent) { (isPersistent ? persistent : runtime).Add(d); }
        public void RemoveAllListeners() { runtime.Clear(); }

        protected void Call(params object[] args) {
            foreach (Delegate d in persistent.Concat(runtime).ToList()) {
                try { d.DynamicInvoke(d.Method.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        internal UnityEventBase CloneFor(Func<object, object> map) {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate d in persistent) {
                object target = map(d.Target);
                copy.persistent.Add(target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { AddDelegate(call, false); }
        public void Invoke() { Call(); }
    }

    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call, false); }
        public void AddPersistentListener(UnityAction<T0> call) { AddDelegate(call, true); }
        public void Invoke(T0 arg0) { Call(arg0); }
    }
}

namespace UnityEngine.EventSystems {
    using UnityEngine.Events;

    public class BaseEventData { }

    public class PointerEventData : BaseEventData {
        public Vector2 delta;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour {
        public static EventSystem current { get; internal set; }
        /// <summary>The UI object the pointer is pressed on, set by the start between press and release.</summary>
        public GameObject pressed;

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        /// <summary>
        /// Reports only whether the start has set pressed, unlike Unity, which asks the current
        /// input module whether the pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() { return pressed != null; }

        /// <summary>Sends a pointer event to the handlers of that type on the object, as the input module does.</summary>
        public static void Execute<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> handler) where T : IEventSystemHandler {
            foreach (T h in target.GetComponents<T>()) {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                Engine.Safe(() => handler(h, data));
            }
        }
    }

    public class StandaloneInputModule : UIBehaviour {
        public bool forceModuleActive;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Run(EventTriggerType id, BaseEventData data) {
            foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(data);
        }
        public virtual void OnPointerDown(PointerEventData eventData) { Run(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Run(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Run(EventTriggerType.PointerClick, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Run(EventTriggerType.Drag, eventData); }
    }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Text : UIBehaviour {
        public string text = "";
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable, IPointerClickHandler {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Invokes onClick on every click, unlike Unity's Button, which ignores buttons other than
        /// the left one and ignores clicks while it is not active and interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn = true;
        public bool isOn {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        /// <summary>
        /// Flips on every click, unlike Unity's Toggle, which ignores buttons other than the left
        /// one, ignores clicks while it is not interactable and keeps a toggle group's rules.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { isOn = !isOn; }
    }

    public class Slider : Selectable {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        [SerializeField] float m_Value;
        public float value {
            get => m_Value;
            set {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable {
        public class OptionData {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;
        public int value {
            get => m_Value;
            set {
                // Clamps before comparing and gives 0 when there are no options. While playing,
                // Unity's Dropdown instead returns at once when there are no options, and it also
                // refreshes a caption, which this stub has no field for.
                int v = Mathf.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
        public void AddOptions(List<string> newOptions) { options.AddRange(newOptions.Select(o => new OptionData(o))); }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
    }
}
