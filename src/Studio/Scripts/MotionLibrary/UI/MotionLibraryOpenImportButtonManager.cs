/*
 * Remembers the current go-to-import button and whether it is the single or multi-import kind. The
 * Set methods record the button and fetch its matching helper component. SetDirectory then passes
 * the import solution's motion library path to that helper. It does nothing when a purchase is
 * needed or no button is set.
 */
using NorreNix;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.UI
{
    public class MotionLibraryOpenImportButtonManager : MonoBehaviour
    {
        [SerializeField]
        private BoolVariable _fileAlreadyExists;

        [SerializeField]
        private BoolVariable _needsPurchase;


        [SerializeField]
        private GameObject OpenImportButton;

        [SerializeField]
        private SolutionVariable ToImportSolution;

        private MotionLibrarySetAndActivateGoToImportButton directoryManager;
        private MotionLibrarySetAndActivateGoToImportButtonMultiImport directoryManagerMulti;
        /// <summary>
        /// Chooses which of the two helper references SetDirectory uses; each Set call leaves the
        /// other reference as it was.
        /// </summary>
        private bool _multiImport = false;

        public void SetCurrentOpenImportButton(GameObject openImportButton)
        {
            _multiImport = false;
            this.OpenImportButton = openImportButton;
            this.directoryManager = openImportButton.GetComponent<MotionLibrarySetAndActivateGoToImportButton>();
        }

        public void SetCurrentOpenImportButtonMultiImport(GameObject openImportButton)
        {
            _multiImport = true;
            this.OpenImportButton = openImportButton;
            this.directoryManagerMulti = openImportButton.GetComponent<MotionLibrarySetAndActivateGoToImportButtonMultiImport>();
        }

        /// <summary>
        /// Keeps the helpers and the mode, but SetDirectory returns early until a button is set
        /// again.
        /// </summary>
        public void SetCurrentOpenImportButtonToNull()
        {
            this.OpenImportButton = null;
        }

        /// <summary>
        /// Contains no await, so it finishes synchronously; the helper call returns at its first
        /// await, before the button's countdown ends.
        /// </summary>
        public async void SetDirectory()
        {
            if (_needsPurchase.Value)
            {
                return;
            }

            if (OpenImportButton == null)
            {
                return;
            }

            var defaultPath = ToImportSolution.Value.motionLibraryPath;

            if (_multiImport)
            {
                if (directoryManagerMulti != null)
                    directoryManagerMulti.SetAndActivateGoToImportButton(defaultPath);
            }
            else
            {
                if (directoryManager != null)
                    directoryManager.SetAndActivateGoToImportButton(defaultPath);
            }
        }
    }

}
