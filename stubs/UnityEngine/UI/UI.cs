// Stand-in for the Unity engine, which is not rebuilt: UnityEngine.UI components (values and events, no drawing or layout)
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        /// <summary>
        /// Does nothing here. Unity resizes the RectTransform to the sprite's native size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public virtual bool IsInteractable() => interactable;

        // A real click presses the pointer on the object first, which selects it.
        protected bool Press()
        {
            if (!IsActive() || !IsInteractable()) return false;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick => m_OnClick ??= new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (Press()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        ToggleEvent m_OnValueChanged;
        public ToggleEvent onValueChanged => m_OnValueChanged ??= new ToggleEvent();
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        public ToggleGroup group { set => SetToggleGroup(value, true); }

        protected override void OnEnable() => SetToggleGroup(m_Group, false);
        protected override void OnDisable() => SetToggleGroup(null, false);

        void SetToggleGroup(ToggleGroup newGroup, bool setMember)
        {
            if (m_Group != null) m_Group.toggles.Remove(this);
            if (setMember) m_Group = newGroup;
            if (newGroup == null || !IsActive()) return;
            if (!newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
            if (isOn) newGroup.NotifyToggleOn(this, true);
        }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // In a group the last toggle that is on stays on (and still reports true).
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                && (m_IsOn || !m_Group.AnyTogglesOn()))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (Press()) isOn = !isOn; }
    }

    /// <summary>
    /// There is no allowSwitchOff here: it acts as Unity's ToggleGroup does with that left false,
    /// so one toggle always stays on.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal bool AnyTogglesOn() => toggles.Exists(t => t.isOn);

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle)
                {
                    if (sendCallback) t.isOn = false;
                    else t.SetIsOnWithoutNotify(false);
                }
        }

        protected override void Start() => EnsureValidState();
        protected override void OnEnable() => EnsureValidState();

        void EnsureValidState()
        {
            if (!AnyTogglesOn() && toggles.Count != 0)
            {
                toggles[0].isOn = true;
                NotifyToggleOn(toggles[0], true);
            }
            Toggle first = toggles.Find(t => t.isOn);
            foreach (Toggle t in toggles.ToArray())
                if (t.isOn && t != first) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        SliderEvent m_OnValueChanged;
        public SliderEvent onValueChanged => m_OnValueChanged ??= new SliderEvent();
        public float value
        {
            get => m_Value;
            set
            {
                // The value is always clamped to 0..1, Unity's default range. This stub has no
                // minValue, maxValue or wholeNumbers.
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// A plain field with no clamping and no onValueChanged, unlike Unity's Scrollbar.
        /// </summary>
        public float value;
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public float verticalNormalizedPosition;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 spacing;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing here. Unity recalculates the layout under the root immediately.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
