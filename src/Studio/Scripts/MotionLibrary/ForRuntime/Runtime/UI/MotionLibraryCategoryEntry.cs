/*
 * List entry bound to a SearchCategory. It exposes itself as its serialized property object, so
 * consumers read the entry's own members, and it keeps nothing else.
 */
using Jalvorix;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Studio.Scripts.Definitions;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class MotionLibraryCategoryEntry : DataViewEntry<SearchCategory>, IHaveSerializedProperty {
        public object Property => this;

        public void SaveProperty() {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
