// Stand-in for TextMesh Pro (namespace TMPro): text holders, and the dropdown and input field, which hold their values
// and raise onValueChanged when a value is set (SetValueWithoutNotify does not).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
        public bool enableKerning = true;
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int m_Value;
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool notify)
        {
            if (v == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, options.Count - 1);
            if (notify) onValueChanged.Invoke(m_Value);
        }
        public void AddOptions(List<string> opts) { foreach (var s in opts) options.Add(new OptionData(s)); }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
        /// <summary>
        /// This stub does nothing here, while TextMesh Pro copies the selected option's text into
        /// the caption.
        /// </summary>
        public void RefreshShownValue() { }
    }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); } }
    }
}
