/*
 * Shows either the checkout or the top-up controls, depending on whether the cart's balance covers
 * the clips chosen for import, ignoring clips the user already owns.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    public class MotionLibraryImportConfirmationPanelManager : MonoBehaviour
    {
        [SerializeField]
        private MotionLibraryCartItemDataSource cartDataSource;
        [SerializeField]
        private MotionLibraryEntitlementDataSource entitlementDataSource;
        [SerializeField]
        private MotionLibraryClipDataSource clipsForImportSource;

        public TextMeshProUGUI EnoughTotalPriceText;
        public TextMeshProUGUI NotEnoughTotalPriceText;

        public TextMeshProUGUI EnoughCurrentBalanceText;
        public TextMeshProUGUI NotEnoughCurrentBalanceText;

        public GameObject CheckoutContainer;
        public GameObject TopUpContainer;

        public void UpdateButtonsContainer()
        {
            // Example: balance 50 with clips priced 20 and 40, where the 40 clip is owned. The
            // total is 20 and 50 - 20 = 30 >= 0, so checkout shows "$20.00" and "$50.00".
            float Current_Balance = cartDataSource.CurrentBalance;
            float Total_Price = 0;
            foreach (var clip in clipsForImportSource.Data)
            {
                // A clip is counted only if no entitlement has an itemId equal to its ID, and each
                // clip scans the whole entitlement list.
                if (!entitlementDataSource.Data.Any(x => x.itemId == clip.ID))
                {
                    Total_Price += clip.Price;
                }
            }
            // A balance exactly equal to the price still counts as enough.
            if(Current_Balance - Total_Price >= 0)
            {
                CheckoutContainer.SetActive(true);
                TopUpContainer.SetActive(false);

                // The total and the balance always get a "$" prefix and two decimals, whatever the
                // currency.
                EnoughTotalPriceText.text = "$" + Total_Price.ToString("0.00");
                EnoughCurrentBalanceText.text = "$" + Current_Balance.ToString("0.00");
            }
            else
            {
                CheckoutContainer.SetActive(false);
                TopUpContainer.SetActive(true);
                NotEnoughTotalPriceText.text = "$" + Total_Price.ToString("0.00");
                NotEnoughCurrentBalanceText.text = "$" + Current_Balance.ToString("0.00");
            }
        }
    }
}
