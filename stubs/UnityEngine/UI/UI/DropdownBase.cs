// Stand-in for what Unity UI's Dropdown and TextMeshPro's TMP_Dropdown share: a list of options and the chosen index, raising onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class DropdownBase<TText> : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler where TText : MaskableGraphic
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(Sprite image)
            {
                m_Image = image;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private TText m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private TText m_ItemText;
        [SerializeField] private Image m_ItemImage;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] private float m_AlphaFadeSpeed = 0.15f;

        [NonSerialized] private bool expanded;
        [NonSerialized] private GameObject m_List;

        public RectTransform template { get { return m_Template; } set { m_Template = value; RefreshShownValue(); } }
        public TText captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }
        public TText itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public Image itemImage { get { return m_ItemImage; } set { m_ItemImage = value; } }
        public float alphaFadeSpeed { get { return m_AlphaFadeSpeed; } set { m_AlphaFadeSpeed = value; } }

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value ?? new List<OptionData>();
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public bool IsExpanded
        {
            get { return expanded; }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        private protected abstract void ShowText(TText label, string value);

        public void RefreshShownValue()
        {
            OptionData data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : new OptionData();
            if (m_CaptionText != null)
            {
                ShowText(m_CaptionText, data.text ?? string.Empty);
            }
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                m_Options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (Sprite option in options)
            {
                m_Options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Opens the list: an item toggle for each option, labelled with its text, the chosen one selected, each navigating up and down to its
        /// neighbours; choosing one sets the value and closes the list, which selects the dropdown again.
        /// </summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || expanded)
            {
                return;
            }
            expanded = true;
            m_List = new GameObject("Dropdown List", typeof(RectTransform));
            m_List.transform.SetParent(transform, false);
            Toggle previous = null;
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                GameObject item = new GameObject("Item " + i + ": " + m_Options[i].text, typeof(RectTransform));
                item.transform.SetParent(m_List.transform, false);
                Toggle toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                GameObject label = new GameObject("Item Label", typeof(RectTransform));
                label.transform.SetParent(item.transform, false);
                ShowText(AddItemText(label), m_Options[i].text ?? string.Empty);
                toggle.onValueChanged.AddListener(on => OnSelectItem(index));
                if (previous != null)
                {
                    Navigation above = previous.navigation;
                    above.mode = Navigation.Mode.Explicit;
                    above.selectOnDown = toggle;
                    previous.navigation = above;
                    toggle.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = previous };
                }
                previous = toggle;
                if (i == m_Value)
                {
                    toggle.Select();
                }
            }
        }

        public void Hide()
        {
            expanded = false;
            if (m_List != null)
            {
                Destroy(m_List);
                m_List = null;
                Select();
            }
        }

        private void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        private protected abstract TText AddItemText(GameObject label);

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Show();
        }

        public virtual void OnCancel(BaseEventData eventData)
        {
            Hide();
        }
    }
}
