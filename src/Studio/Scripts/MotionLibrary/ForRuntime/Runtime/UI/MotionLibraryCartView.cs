/*
 * Drives the cart panel. Start takes the cart item source from a child ValuableGenericInstancer,
 * subscribes to its changes and wires the controls. Each data update recomputes the remaining
 * balance and toggles the balance and checkout containers. Checkout locks the controls and
 * schedules PurchaseCompleted two seconds later, which swaps the cart containers for the success
 * container. Layout rebuilds are requested by a flag and run once in LateUpdate.
 */
using System.Linq;
using Jalvorix;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    public class MotionLibraryCartView : MonoBehaviour {
        [Header("Balance Panel")] [SerializeField]
        private TextMeshProUGUI CurrentBalanceText;

        [SerializeField] private TextMeshProUGUI BalanceAfterText;
        [SerializeField] private TextMeshProUGUI TotalPriceText;
        [SerializeField] private GameObject RemainingBalanceContainer;
        [SerializeField] private GameObject CheckoutContainer;
        [SerializeField] private GameObject NotEnoughBalanceContainer;
        [SerializeField] private Color NotEnoughBalanceTextColor = Color.red;
        [SerializeField] private Color OriginalBalanceColor = Color.white;

        [Header("Cart Buttons")] [SerializeField]
        private Button CheckoutButton;

        [SerializeField] private Button CloseButton;
        [SerializeField] private Button TopUpButton;
        [SerializeField] private Toggle ConfirmToggle;

        [Header("Success Buy")] [SerializeField]
        private GameObject SuccessContainer;

        [SerializeField] private GameObject[] CartContainers;
        [SerializeField] private TextMeshProUGUI NewMotionsText;
        [SerializeField] private Button OpenMotionsButton;

        void Start() {
            var generic = gameObject.GetComponentInChildrenPerformance<ValuableGenericInstancer>();
          
            // The `as` cast yields null when the source is of another type. The branch below then
            // logs and returns, which skips Reset and every listener registration.
            DataSource = generic.GetDataSource() as MotionLibraryCartItemDataSource;
            if (DataSource != null) {
                DataSource.OnDataChange += UpdateDataView;
                // Runs once right away so the panel shows the current cart without waiting for a
                // change event.
                UpdateDataView();
            }
            else {
                Debug.LogError("Couldn't find MotionLibraryClipDataSource in children", transform);
                return;
            }

            Reset();

            ConfirmToggle.onValueChanged.AddListener(ConfirmToggle_OnValueChanged);
            CheckoutButton.onClick.AddListener(CheckoutButton_OnClick);
            TopUpButton.onClick.AddListener(TopUpButton_OnClick);
            OpenMotionsButton.onClick.AddListener(OpenMotionsButton_OnClick);
        }

        /// <summary>
        /// Unity calls OnEnable before Start on first activation, so this first call returns early
        /// while DataSource is still null. Later re-enables refresh the view.
        /// </summary>
        void OnEnable() {
            UpdateDataView();
        }

        /// <summary>
        /// Puts the panel back in its pre-purchase state: confirmation unticked, checkout disabled
        /// until it is ticked, balance and checkout shown, success hidden and every cart container
        /// visible.
        /// </summary>
        private void Reset() {
            ConfirmToggle.interactable = true;
            ConfirmToggle.isOn         = false;

            CheckoutButton.interactable = false;
            CheckoutButton.GetComponentInChildrenPerformance<TextMeshProUGUI>().text = "Checkout";
            CloseButton.interactable = true;

            RemainingBalanceContainer.gameObject.SetActive(true);
            CheckoutContainer.gameObject.SetActive(true);
            NotEnoughBalanceContainer.gameObject.SetActive(false);
            SuccessContainer.SetActive(false);

            for (var i = 0; i < CartContainers.Length; i++) {
                CartContainers[i].SetActive(true);
            }
        }

        void OpenMotionsButton_OnClick() {
            Debug.LogError("Implement Here");
            // Returns the panel from the success view to the cart view.
            Reset();
        }

        private void TopUpButton_OnClick() {
            Debug.LogError("Implement Here");
        }

        /// <summary>
        /// Locks close, confirm and checkout so a pending purchase cannot be started again. The
        /// delayed call is looked up by its string name, so renaming PurchaseCompleted would
        /// silently stop it from running.
        /// </summary>
        private void CheckoutButton_OnClick() {
            CloseButton.interactable       = false;
            ConfirmToggle.interactable     = false;
            CheckoutButton.interactable    = false;
            CheckoutButton.GetComponentInChildrenPerformance<TextMeshProUGUI>().text = "Purchasing...";
            
            Invoke("PurchaseCompleted", 2f);
        }

        /// <summary>
        /// Checkout can be clicked only while the confirmation toggle is on.
        /// </summary>
        private void ConfirmToggle_OnValueChanged(bool isOn) {
            CheckoutButton.interactable = isOn;
        }

        /// <summary>
        /// Sums the cart prices against a fixed balance of 3300. Example: prices 1000 and 2500 give
        /// a total of 3500 and a remaining balance of -200. The balance text then takes
        /// NotEnoughBalanceTextColor, the not-enough container shows, and the remaining and
        /// checkout containers hide.
        /// </summary>
        void UpdateDataView() {
            if (DataSource == null || DataSource.Data == null) return;

            // An empty cart sums to 0, leaving the full 3300 and the checkout path visible.
            var TotalPrice = DataSource.Data.Sum(item => item.Price);

            var currency = Currency.GetCurrencySymbol(Currency.CurrencyType.None);
            var apiState = DependencyInitializer.Get<MotionLibraryStateStore>()?.Data.ApiState;
            if (apiState != null) {
                currency = Currency.GetCurrencySymbol(apiState.CurrentCurrency);
            }

            const float CurrentBalance     = 3300;
            var         RemainingBalance   = CurrentBalance - TotalPrice;
            CurrentBalanceText.color =  RemainingBalance < 0 ? NotEnoughBalanceTextColor : OriginalBalanceColor;
            
            RemainingBalanceContainer.gameObject.SetActive(RemainingBalance >= 0);
            CheckoutContainer.gameObject.SetActive(RemainingBalance >= 0);
            NotEnoughBalanceContainer.gameObject.SetActive(RemainingBalance < 0);
            
            // Defers the rebuild to LateUpdate, so several data changes in one frame cost one
            // rebuild.
            needToUpdateLayout = true;
        }
        
        /// <summary>
        /// Assigned only in Start, and null until then.
        /// </summary>
        private MotionLibraryCartItemDataSource DataSource;

        /// <summary>
        /// Public so the name-based Invoke in CheckoutButton_OnClick can reach it.
        /// </summary>
        public void PurchaseCompleted() {
            //Fake Purchasing Callback
            SuccessContainer.SetActive(true);
            for (var i = 0; i < CartContainers.Length; i++) {
                CartContainers[i].SetActive(false);
            }

            // The current text is used as the format string, and its {0} placeholder receives the
            // number of items in the cart.
            NewMotionsText.text = string.Format(NewMotionsText.text, DataSource.Count);
        }

        /// <summary>
        /// Rebuilds the content size fitters first, then the layout groups, for every one found
        /// under the container.
        /// </summary>
        private static void ForceUpdateChildren(Transform container) {
            var contentSizeFitters = container.GetComponentsInChildrenPerformance<ContentSizeFitter>();
            var layoutGroups = container.GetComponentsInChildrenPerformance<LayoutGroup>();
            ForceUpdateElements(contentSizeFitters);
            ForceUpdateElements(layoutGroups);
        }

        /// <summary>
        /// Accepts a null array. Elements whose transform is not a RectTransform are skipped, since
        /// LayoutRebuilder needs a RectTransform.
        /// </summary>
        private static void ForceUpdateElements<T>(T[] elements) where T : MonoBehaviour {
            if (elements == null) {
                return;
            }

            for (var i = 0; i < elements.Length; i++) {
                if (elements[i].transform as RectTransform != null) {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(elements[i].transform as RectTransform);
                }
            }
        }

        private bool needToUpdateLayout;

        void LateUpdate() {
            // The flag is cleared only after the rebuild, so each request leads to exactly one
            // rebuild pass.
            if (needToUpdateLayout) {
                ForceUpdateChildren(transform);
                needToUpdateLayout = false;
            }
        }
    }
}
