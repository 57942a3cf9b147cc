// Stand-in for TextMesh Pro (namespace TMPro): text components that hold their text and settings (nothing is
// shaped or drawn), the font asset placeholder, and TMP_Dropdown, whose value (kept within its options) raises
// onValueChanged and is shown in its caption text; a click opens its option list, a click on an option chooses it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514,
        CenterGeoAligned = 4610
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }

    /// <summary>A placeholder font (what Resources.Load gives for a font).</summary>
    public class TMP_FontAsset : UnityEngine.Object
    {
        internal TMP_FontAsset() { }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        /// <summary>The text that shows the chosen option.</summary>
        public TMP_Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>The index of the chosen option, kept within the options.</summary>
        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        /// <summary>
        /// A click shows the option list, "Dropdown List/Viewport/Content" holding an "Item i: text" per option (a click
        /// on one chooses it and closes the list), or closes a list that is open.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            Transform open = transform.Find("Dropdown List");
            if (open != null)
            {
                Destroy(open.gameObject);
                return;
            }
            Transform content = Child(Child(Child(transform, "Dropdown List"), "Viewport"), "Content");
            for (int i = 0; i < m_Options.Count; i++)
            {
                Transform item = Child(content, "Item " + i + ": " + m_Options[i].text);
                var choice = item.gameObject.AddComponent<DropdownItem>();
                choice.dropdown = this;
                choice.index = i;
                Child(item, "Item Label").gameObject.AddComponent<TextMeshProUGUI>().text = m_Options[i].text;
            }
        }

        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>One option of the open list.</summary>
        public class DropdownItem : MonoBehaviour, IPointerClickHandler
        {
            internal TMP_Dropdown dropdown;
            internal int index;

            public virtual void OnPointerClick(PointerEventData eventData)
            {
                dropdown.value = index;
                Transform list = dropdown.transform.Find("Dropdown List");
                if (list != null) Destroy(list.gameObject);
            }
        }

        /// <summary>Shows the chosen option's text in the caption.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count
                ? m_Options[m_Value].text ?? ""
                : "";
        }
    }
}
