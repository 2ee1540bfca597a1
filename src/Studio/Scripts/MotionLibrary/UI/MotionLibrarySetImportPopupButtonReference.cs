/*
 * Hands a go-to-import button to the import popup's button manager in single-import mode, either
 * directly or through the same component on the parent.
 */
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.UI
{
    public class MotionLibrarySetImportPopupButtonReference : MonoBehaviour
    {
        public MotionLibraryOpenImportButtonManager MotionLibraryImportPopupContent;

        public void SetButtonReference(GameObject GoToImportButton)
        {
            MotionLibraryImportPopupContent.SetCurrentOpenImportButton(GoToImportButton);
        }

        public void SetButtonReferenceFromVarientToGrid(GameObject GoToImportButton)
        {
            // Only the direct parent is checked; grandparents are not searched.
            var parentComponent = transform.parent.GetComponent<MotionLibrarySetImportPopupButtonReference>();
            parentComponent?.SetButtonReference(GoToImportButton);
        }
    }
}
