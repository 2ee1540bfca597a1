/*
 * List entry for a MotionLibraryCharacter. IsDefault reports whether this character is the one
 * named by the serialized selected-character variable.
 */
using Jalvorix;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.Utilities;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    class MotionLibraryCharacterEntry : DataViewEntry<MotionLibraryCharacter>, IHaveSerializedProperty {
        [SerializeField]
        private StringVariable _SelectedCharacterVariable;
        
        public object Property => this;

        public void SaveProperty() {
        }

        GameObject IHaveSerializedProperty.gameObject => gameObject;

        public bool IsDefault {
            // Compares the character's AsValue() result with the variable's current Value, so it
            // follows later changes to the variable.
            get { return Value.AsValue() == _SelectedCharacterVariable.Value; }
        }
    }
}
