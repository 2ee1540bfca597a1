/*
 * Turns a selected-asset count into import button text and passes it to _onFormat.
 */
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.UI
{
    public class MotionLibraryImportSelectedTextFormatter : MonoBehaviour
    {
        [SerializeField]
        private UnityEventString _onFormat;

        public void Format(int value)
        {
            // Uses the singular only for exactly 1; a count of 0 gives "Import 0 selected assets".
            if (value == 1)
            {
                _onFormat.Invoke(string.Format("Import selected asset"));
            }
            else
            {
                _onFormat.Invoke(string.Format("Import {0} selected assets", value));
            }
        }
    }
}
