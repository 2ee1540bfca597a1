/*
 * List entry bound to a CartItem. It hands itself out as its serialized property object, so its
 * own members are what consumers of IHaveSerializedProperty read.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.Utilities;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class MotionLibraryCartEntry : DataViewEntry<CartItem>, IHaveSerializedProperty {
        public object Property => this;

        public void SaveProperty() {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
