/*
 * A dropdown entry that registers with its search bar in Start, unregisters in OnDestroy, and
 * exposes its label text lowercased for matching. When the pointer enters it, it stores the caret
 * position of the search bar's TMP_InputField and activates that field again, so typing goes on in
 * the search box.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Studio.Widgets
{
    public class DropdownSearchItem : MonoBehaviour, IPointerEnterHandler
    {
        // Public Properties
        [SerializeField]
        DropdownSearchBar _searchBar;
        [SerializeField]
		Text _query;
		public string Query
		{
            get { return _query.text.ToLowerInvariant(); }
		}



        // Unity Lifetime

        private TMP_InputField tmp_inputField;
        bool isMouseOverThis = false;
        void Start()
        {
            _searchBar.Register(this);
            tmp_inputField = _searchBar.GetComponent<TMP_InputField>();
        }

        void OnDestroy()
        {
            _searchBar.Unregister(this);
        }

        // Public Methods

        public void SetActive( bool value ) {

			gameObject.SetActive( value );
		}

        int inputFieldCaretPosition = -1;

        public void OnPointerEnter(PointerEventData data)
        {
            if (tmp_inputField)
            {
                isMouseOverThis = true;
                inputFieldCaretPosition = tmp_inputField.caretPosition;
                tmp_inputField.ActivateInputField();
            }
        }
    }
}
