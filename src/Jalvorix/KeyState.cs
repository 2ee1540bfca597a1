/*
 * Answers whether keyboard input currently belongs to editing. It is true while any registered
 * interrupting object is still alive and active, or while the current EventSystem's selection is
 * an active InputField, TMP_InputField or object tagged KeyEdit. Objects are registered once each
 * with AddKeyInterrupt, and they leave the list only when a KeyEdit read prunes them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix {
    public class KeyState {
        private static List<GameObject> KeyInterruptors = new List<GameObject>();

        public static void AddKeyInterrupt(GameObject gameObject) {
            if (!KeyInterruptors.Contains(gameObject)) {
                KeyInterruptors.Add(gameObject);
            }
        }

        private static void CleanInterruptors() {
            KeyInterruptors.RemoveAll(ShouldRemoveInterrupt);
        }

        /// <summary>
        /// Removes destroyed objects, and objects whose own activeSelf or any ancestor's activeSelf
        /// is false, meaning they are not active in the hierarchy.
        /// </summary>
        private static bool ShouldRemoveInterrupt(GameObject value) {
            if (!value) {
                return true;
            }
            var parent = value;
            while (parent) {
                if (!parent.activeSelf) {
                    return true;
                }
                parent = parent.transform.parent?.gameObject;
            }
            return false;
        }

        public static bool KeyEdit {
            get {
                CleanInterruptors();

                EventSystem system = EventSystem.current;
                return KeyInterruptors.Count > 0 ||
                    (system != null && system.currentSelectedGameObject != null &&
                    system.currentSelectedGameObject.activeSelf &&
                        (system.currentSelectedGameObject.GetComponent<InputField>() ||
                        system.currentSelectedGameObject.GetComponent<TMP_InputField>() ||
                        system.currentSelectedGameObject.CompareTag("KeyEdit"))
                    );
            }
        }
    }
}
