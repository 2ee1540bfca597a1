/*
 * Lets a character entry become the selected one by writing its value to a string variable, then
 * raising _onSet.
 */
using Jalvorix.MotionLibrary;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.MotionLibrary
{
    class MotionLibraryCharacterEntryController : MotionLibraryEntryController
    {
        [SerializeField]
        private StringVariable _SelectedCharacterVariable;

        [SerializeField]
        private UnityEvent _onSet;

        public void SetDefault(GameObject entry)
        {
            var dataViewEntry = GetDataViewEntry<MotionLibraryCharacter>(entry);
            var character = dataViewEntry?.Value;

            // A missing entry component leaves the variable unchanged and skips _onSet.
            if (character != null)
            {
                _SelectedCharacterVariable.Value = character.AsValue();
                _onSet.Invoke();
            }
        }
    }
}
