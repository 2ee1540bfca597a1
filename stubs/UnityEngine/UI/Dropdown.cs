// Stand-in for Unity's UnityEngine.UI.Dropdown: keeps its options and value, fires onValueChanged on a change, and on Show builds the list from its template with a blocker that hides it; draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Clicking, submitting or calling Show clones the template into a popup list. Each option gets
    /// one cloned item, whose toggle reports back to OnSelectItem, and a full-screen blocker sits
    /// just below the popup and hides it when clicked. Picking an item sets value, which clamps it
    /// into the option range, refreshes the caption and fires onValueChanged. Hide, or disabling
    /// the dropdown, then destroys the list, the items held in m_Items and the blocker together.
    /// While a list is open m_Dropdown is set, so a second Show does nothing.
    /// </summary>
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        protected internal class DropdownItem : MonoBehaviour, IPointerEnterHandler, ICancelHandler
        {
            [SerializeField] private Text m_Text;
            [SerializeField] private Image m_Image;
            [SerializeField] private RectTransform m_RectTransform;
            [SerializeField] private Toggle m_Toggle;

            public Text text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Image image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }

            public RectTransform rectTransform
            {
                get { return m_RectTransform; }
                set { m_RectTransform = value; }
            }

            public Toggle toggle
            {
                get { return m_Toggle; }
                set { m_Toggle = value; }
            }

            public virtual void OnPointerEnter(PointerEventData eventData)
            {
                if (EventSystem.current != null)
                {
                    EventSystem.current.SetSelectedGameObject(gameObject);
                }
            }

            public virtual void OnCancel(BaseEventData eventData)
            {
                Dropdown dropdown = GetComponentInParent<Dropdown>();
                if (dropdown)
                {
                    dropdown.Hide();
                }
            }
        }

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
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Sprite image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get { return m_Options; }
                set { m_Options = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private Text m_ItemText;
        [SerializeField] private Image m_ItemImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        private GameObject m_Dropdown;
        private GameObject m_Blocker;
        private readonly List<DropdownItem> m_Items = new List<DropdownItem>();

        public RectTransform template
        {
            get { return m_Template; }
            set { m_Template = value; }
        }

        public List<OptionData> options
        {
            get { return m_Options.options; }
            set
            {
                m_Options.options = value;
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
            set { Set(value); }
        }

        private void Set(int value)
        {
            if (Application.isPlaying && (value == m_Value || options.Count == 0))
            {
                return;
            }
            m_Value = Mathf.Clamp(value, 0, options.Count - 1);
            RefreshShownValue();
            m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_CaptionImage)
            {
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
            if (m_Template)
            {
                m_Template.gameObject.SetActive(false);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            ImmediateDestroyDropdownList();
            if (m_Blocker != null)
            {
                DestroyBlocker(m_Blocker);
            }
            m_Blocker = null;
            base.OnDisable();
        }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new OptionData();
            if (m_CaptionText)
            {
                m_CaptionText.text = data.text != null ? data.text : "";
            }
            if (m_CaptionImage)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
            {
                this.options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var option in options)
            {
                this.options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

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

        // The template needs a Toggle under it; its object becomes the item that is copied once per option.
        private DropdownItem SetupTemplate()
        {
            Toggle itemToggle = m_Template.GetComponentInChildren<Toggle>(true);
            if (itemToggle == null || itemToggle.transform == m_Template)
            {
                Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item.", m_Template);
                return null;
            }
            DropdownItem item = itemToggle.GetComponent<DropdownItem>();
            if (item == null)
            {
                item = itemToggle.gameObject.AddComponent<DropdownItem>();
                item.text = m_ItemText;
                item.image = m_ItemImage;
                item.toggle = itemToggle;
                item.rectTransform = itemToggle.transform as RectTransform;
            }
            if (m_Template.GetComponent<Canvas>() == null)
            {
                Canvas popupCanvas = m_Template.gameObject.AddComponent<Canvas>();
                popupCanvas.overrideSorting = true;
                popupCanvas.sortingOrder = 30000;
                m_Template.gameObject.AddComponent<GraphicRaycaster>();
                m_Template.gameObject.AddComponent<CanvasGroup>();
            }
            return item;
        }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
            {
                return;
            }
            Canvas rootCanvas = null;
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.isActiveAndEnabled)
                {
                    rootCanvas = c;
                }
            }
            if (rootCanvas == null)
            {
                return;
            }
            if (m_Template == null)
            {
                Debug.LogError("The dropdown template is not assigned. The template needs to be assigned and must have a child GameObject with a Toggle component serving as the item.", this);
                return;
            }
            m_Template.gameObject.SetActive(true);
            DropdownItem templateItem = SetupTemplate();
            if (templateItem == null)
            {
                m_Template.gameObject.SetActive(false);
                return;
            }
            // The cloned list and items keep the template's own layout: nothing here sizes the
            // list to the option count, positions it or fades it in, unlike Unity, whose Show does
            // all three.
            m_Dropdown = CreateDropdownList(m_Template.gameObject);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
            m_Dropdown.transform.SetParent(m_Template.parent, false);
            DropdownItem itemTemplate = m_Dropdown.GetComponentInChildren<DropdownItem>();
            itemTemplate.gameObject.SetActive(true);
            m_Items.Clear();
            for (int i = 0; i < options.Count; ++i)
            {
                DropdownItem item = AddItem(options[i], value == i, itemTemplate);
                if (item.toggle != null)
                {
                    item.toggle.isOn = value == i;
                    item.toggle.onValueChanged.AddListener(x => OnSelectItem(item.toggle));
                }
            }
            m_Template.gameObject.SetActive(false);
            itemTemplate.gameObject.SetActive(false);
            m_Blocker = CreateBlocker(rootCanvas);
        }

        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            GameObject blocker = new GameObject("Blocker");
            RectTransform blockerRect = blocker.AddComponent<RectTransform>();
            blockerRect.SetParent(rootCanvas.transform, false);
            blockerRect.anchorMin = Vector3.zero;
            blockerRect.anchorMax = Vector3.one;
            blockerRect.sizeDelta = Vector2.zero;
            Canvas blockerCanvas = blocker.AddComponent<Canvas>();
            blockerCanvas.overrideSorting = true;
            Canvas dropdownCanvas = m_Dropdown != null ? m_Dropdown.GetComponent<Canvas>() : null;
            blockerCanvas.sortingOrder = (dropdownCanvas != null ? dropdownCanvas.sortingOrder : 30000) - 1;
            blocker.AddComponent<GraphicRaycaster>();
            Image blockerImage = blocker.AddComponent<Image>();
            blockerImage.color = Color.clear;
            Button blockerButton = blocker.AddComponent<Button>();
            blockerButton.onClick.AddListener(Hide);
            return blocker;
        }

        protected virtual void DestroyBlocker(GameObject blocker)
        {
            Destroy(blocker);
        }

        protected virtual GameObject CreateDropdownList(GameObject template)
        {
            return Instantiate(template);
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList)
        {
            Destroy(dropdownList);
        }

        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            return Instantiate(itemTemplate);
        }

        protected virtual void DestroyItem(DropdownItem item)
        {
        }

        private DropdownItem AddItem(OptionData data, bool selected, DropdownItem itemTemplate)
        {
            DropdownItem item = CreateItem(itemTemplate);
            item.transform.SetParent(itemTemplate.transform.parent, false);
            item.gameObject.SetActive(true);
            item.gameObject.name = "Item " + m_Items.Count + (data.text != null ? ": " + data.text : "");
            if (item.toggle != null)
            {
                item.toggle.isOn = false;
            }
            if (item.text)
            {
                item.text.text = data.text;
            }
            if (item.image)
            {
                item.image.sprite = data.image;
                item.image.enabled = item.image.sprite != null;
            }
            m_Items.Add(item);
            return item;
        }

        /// <summary>
        /// The list is destroyed at once here, while Unity fades it out and destroys it after a
        /// short delay, so code that looks for the list right after Hide finds it already gone in
        /// this stub.
        /// </summary>
        public void Hide()
        {
            if (m_Dropdown != null)
            {
                ImmediateDestroyDropdownList();
            }
            if (m_Blocker != null)
            {
                DestroyBlocker(m_Blocker);
            }
            m_Blocker = null;
            Select();
        }

        private void ImmediateDestroyDropdownList()
        {
            foreach (var item in m_Items)
            {
                if (item != null)
                {
                    DestroyItem(item);
                }
            }
            m_Items.Clear();
            if (m_Dropdown != null)
            {
                DestroyDropdownList(m_Dropdown);
            }
            m_Dropdown = null;
        }

        private void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn)
            {
                toggle.isOn = true;
            }
            int selectedIndex = m_Items.FindIndex(item => item != null && item.toggle == toggle);
            if (selectedIndex < 0)
            {
                return;
            }
            value = selectedIndex;
            Hide();
        }
    }
}
