/*
 * Provides one row in the body profile list. It shows a profile's name and lets the user select,
 * rename or delete that profile. Rename and delete write through the body model store. Selecting
 * sets the profile on the body dimensions panel and then asks the owning ProfileSelect to toggle
 * and rebuild its list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using static Jalvorix.Smartsuit.BodyModel;

namespace Jalvorix.Smartsuit.Studio {
    public class ProfileOption : MonoBehaviour {
        private BodyModel profile;
        private ProfileSelect selector;

        public Text nameTxt;
        public InputField renameField;

        private bool inited;

        /// <summary>
        /// Must be called before Start runs, otherwise Start hides the row. This is how a prefab or
        /// template row that was never initialised stays invisible.
        /// </summary>
        public void Init(BodyModel landscape, ProfileSelect selector) {
            inited = true;
            gameObject.SetActive(true);
            profile = landscape;
            this.selector = selector;
        }

        void Start() {
            if (!inited) {
                gameObject.SetActive(false);
                return;
            }

            nameTxt.text = profile.name;
        }

        /// <summary>
        /// ToggleProfileOptions rebuilds every row, so this row is destroyed as part of selecting.
        /// </summary>
        public void SelectProfile() {
            BodyDimensionsPanel.I.SetProfile(profile);
            selector.ToggleProfileOptions();
        }

        /// <summary>
        /// Shows the rename field with the current name and gives it focus, so FinishRename can run
        /// when editing ends.
        /// </summary>
        public void Rename() {
            renameField.gameObject.SetActive(true);
            renameField.text = profile.name;
            EventSystem.current.SetSelectedGameObject(renameField.gameObject);
        }

        /// <summary>
        /// An empty name cancels the rename and keeps the old one; a new name is stored.
        /// </summary>
        public void FinishRename() {
            var txt = renameField.text;
            renameField.gameObject.SetActive(false);
            if (string.IsNullOrEmpty(txt)) {
                return;
            }
            profile.name = txt;
            nameTxt.text = txt;
            StoreWarehouse.Get<StoreBodyModel>().Store(profile);
        }

        /// <summary>
        /// The ProfileSelect row list still holds this destroyed row until its next rebuild, where
        /// it is skipped by the null check.
        /// </summary>
        public void Delete() {
            StoreWarehouse.Get<StoreBodyModel>().Delete(profile);
            Destroy(gameObject);
        }
    }
}
