/*
 * Wires the import confirmation buttons. Import only raises onImport. Purchase first adds every
 * online clip that is not already in the cart source, then raises onPurchase, so listeners see the
 * filled cart.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class MotionLibraryImportConfirmationPanelView : MonoBehaviour {
        [Header("Sources/Containers")]
        [SerializeField]
        private ValuableGenericInstancer ownedClipsInstancer;
        [SerializeField]
        private Transform ownedClipsContainer;
        [SerializeField]
        private ValuableGenericInstancer onlineClipsInstancer;
        [SerializeField]
        private Transform onlineClipsContainer;
        /// <summary>
        /// A clip data source used as the cart, matched by each clip's AsValue() for duplicate
        /// checks.
        /// </summary>
        [SerializeField]
        private MotionLibraryClipDataSource cartDataSource;
        
        [Header("Buttons")]
        [SerializeField]
        private Button confirmImportButton;
        [SerializeField]
        private Button confirmPurchaseButton;

        [Header("Events")]
        [SerializeField]
        private UnityEvent onImport;
        [SerializeField]
        private UnityEvent onPurchase;

        private void Start() {
            confirmImportButton.onClick.AddListener(() => {
                onImport?.Invoke();
            });
            confirmPurchaseButton.onClick.AddListener(() => {
                // Must run before onPurchase so purchase listeners already see every clip in the
                // cart.
                AddToCartAllClips();
                onPurchase?.Invoke();
            });
        }

        private void OnEnable() {
         
        }

        private void AddToCartAllClips() {
            var clipDataSource = onlineClipsInstancer.GetDataSource();
            // Cast throws if any element is not a MotionLibraryClip. Null elements pass through
            // the cast and are skipped by the check below.
            foreach (var clip in clipDataSource.DataListGeneric.Cast<MotionLibraryClip>()) {
                // The containment check keeps clips that are already in the cart from being added
                // twice.
                if (clip != null && !cartDataSource.ContainsValue(clip.AsValue())) {
                    cartDataSource.Add(clip);
                }
            }
        }
    }
}
