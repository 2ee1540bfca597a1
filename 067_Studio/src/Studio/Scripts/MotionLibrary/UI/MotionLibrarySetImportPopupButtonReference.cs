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

        /// <summary>
        /// Forwards to the same component on the direct parent. Nothing happens if the parent has
        /// none.
        /// </summary>
        public void SetButtonReferenceFromVarientToGrid(GameObject GoToImportButton)
        {
            var parentComponentOfParent = transform.parent.GetComponent<MotionLibrarySetImportPopupButtonReference>();
            parentComponentOfParent?.SetButtonReference(GoToImportButton);
        }
    }
}
