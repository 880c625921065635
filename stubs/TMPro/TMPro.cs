// Stand-in for TextMesh Pro (Unity package), which is not rebuilt: text holders, dropdown and input field
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    // Rich-text tags are kept as written.
    public abstract class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) => this.text = text;
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        DropdownEvent m_OnValueChanged;
        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged => m_OnValueChanged ??= new DropdownEvent();
        // As in TMP: nothing happens for the same value or an empty list; otherwise clamped, and the event fires.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                SetValueWithoutNotify(value);
                onValueChanged.Invoke(m_Value);
            }
        }
        public void SetValueWithoutNotify(int input)
        {
            if (m_Options.Count > 0) m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
        }
    }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public string text = "";
        SubmitEvent m_OnEndEdit;
        public SubmitEvent onEndEdit => m_OnEndEdit ??= new SubmitEvent();
    }
}
