/*
 * Merchant order record. ToString prints the id, organization and currency, then the orderItems
 * list object itself, so the items appear as the list's type name and not their contents.
 */
using System;
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class Order: IGenesisModel {

        public long orderId;
        public long orgId;
        public string currency;
        public DateTime purchaseTime;
        public List<OrderItem> orderItems;
        public string status;
        
        public override string ToString() {
            return $"Order ID: {orderId}, organization: {orgId}, currency: {currency}" +
                   $"\nItems: {orderItems}";
        }

    }
}
