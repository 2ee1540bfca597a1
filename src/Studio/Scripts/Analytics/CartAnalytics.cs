/*
 * Holds a cart's item entries and derives TotalPrice from the items' prices each time it is read.
 */
using System.Collections.Generic;

namespace Studio.Scripts.Analytics
{
    public class CartAnalytics
    {
        public List<CartItemAnalytics> items = new List<CartItemAnalytics>();

        public float TotalPrice
        {
            get
            {
                return LinqExtensions.Sum(items, i => i.price);
            }
        }
    }
}
