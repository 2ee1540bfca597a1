/*
 * Order record for motion library clips. It holds the identifiers, the purchase date as text, the
 * currency, the clips in the order and a status that can be converted to and from text.
 */
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    internal class Order : IModel
    {
        internal enum OrderStatus
        {
            Open, Pending, Completed, Refunded
        }
        public string id;
        public string orgId;
        public string purchaseDate;
        public OrderStatus orderStatus;
        public Currency.CurrencyType currencyType;

        public List<MotionLibraryClip> clips = new List<MotionLibraryClip>();

        /// <summary>
        /// Matches case-insensitively, so "PENDING" gives Pending. Any unrecognised text, such as
        /// "cancelled", falls back to Open rather than failing.
        /// </summary>
        public void SetStatus(string status)
        {
            switch (status.ToLower())
            {
                case "open":
                    orderStatus = OrderStatus.Open;
                    break;
                case "pending":
                    orderStatus = OrderStatus.Pending;
                    break;
                case "completed":
                    orderStatus = OrderStatus.Completed;
                    break;
                case "refunded":
                    orderStatus = OrderStatus.Refunded;
                    break;
                default:
                    orderStatus = OrderStatus.Open;
                    break;
            }
        }

        /// <summary>
        /// Inverse of SetStatus, so SetStatus(StatusString()) leaves the status unchanged. The
        /// default branch returns Open for a value outside the four named members, such as a cast
        /// integer.
        /// </summary>
        public string StatusString()
        {
            switch (orderStatus)
            {
                case OrderStatus.Open:
                    return "Open";
                case OrderStatus.Pending:
                    return "Pending";
                case OrderStatus.Completed:
                    return "Completed";
                case OrderStatus.Refunded:
                    return "Refunded";
                default:
                    return "Open";
            }
        }
    }
}
