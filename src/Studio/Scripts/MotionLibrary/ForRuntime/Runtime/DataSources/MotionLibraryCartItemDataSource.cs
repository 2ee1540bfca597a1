/*
 * A cart asset that holds CartItem entries. It tracks the last removed item and an externally set
 * balance, and derives totals, formatted price text and a balance colour from them.
 */
using System;
using System.Collections.Generic;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.MotionLibrary;
using Sirenix.Utilities;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryCartItemDataSource.asset", menuName = "Studio/Motion Library/Sources/Cart")]
    public class MotionLibraryCartItemDataSource : StudioDataSource<CartItem>
    {
        /// <summary>
        /// LastRemoved changes only when an item matching the value was found and removed; an
        /// unknown value leaves both the cart and LastRemoved unchanged.
        /// </summary>
        public void RemoveValue(string value) {
            var item = this.FindByStringValue(value);
            if (item != null) {
                this.Remove(item);
                this.LastRemoved = item;
            }
        }

        public Color NotEnoughBalanceTextColor = Colors.Parse("#FB525A");
        public Color EnoughBalanceTextColor    = Colors.Parse("#F5F5F5");
        public CartItem LastRemoved            { get; private set; }

        public float TotalPrice { get => this._data.Sum(item => item.Price); }

        /// <summary>
        /// Formats to two decimals after a dollar sign, so 12.5 becomes "$12.50".
        /// </summary>
        public string TotalPriceText { get => "$" + $"{this.TotalPrice:0.00}"; }

        public float CurrentBalance { get; set; }

        public string CurrentBalanceText { get => "$" + $"{this.CurrentBalance:0.00}"; }

        /// <summary>
        /// Example: a balance of 10 with items priced 4 and 8.5 gives 10 − 12.5 = −2.5, so
        /// NotEnoughRemaining is true and BalanceTextColor is the not-enough colour.
        /// </summary>
        public float BalanceAfterCart { get => this.CurrentBalance - this.TotalPrice; }

        public bool IsCartNotEmpty { get => this._data.Count() > 0; }

        public int NumberOfItemsInCart { get => this._data.Count(); }

        public string BalanceAfterCartText { get => "$" + $"{this.BalanceAfterCart:0.00}"; }

        public Color BalanceTextColor { get => !this.NotEnoughRemaining ? this.EnoughBalanceTextColor : this.NotEnoughBalanceTextColor; }

        public bool NotEnoughRemaining { get => this.BalanceAfterCart < 0; }

        public bool HasAnyItems { get => !this._data.IsNullOrEmpty(); }
    }
}
