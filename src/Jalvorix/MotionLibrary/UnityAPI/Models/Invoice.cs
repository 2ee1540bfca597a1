/*
 * Subscription invoice record filled from JSON by matching field names. dueDate is a DateTime
 * converted from the JSON, and ToString prints all eight fields over two lines.
 */
using System;

namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class Invoice: IGenesisModel {

        public long orgId;
        public string itemName;
        public DateTime dueDate;
        public string status;
        public string invoiceNumber;
        public double amount;
        public string currency;
        public string type;

        public override string ToString() {
            return $"Organization: {orgId}, item name: {itemName}, due date: {dueDate}" +
                   $"\nstatus: {status}, invoice number: {invoiceNumber}, amount: {amount} {currency}" +
                   $" and type: {type}";
        }

    }
}
