/*
 * Provides an asset-creatable data source of clip entitlements and the entitlement record. The
 * record is read from JSON and keyed by its item ID.
 */
using System;
using Newtonsoft.Json.Linq;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryEntitlements.asset", menuName = "Studio/Motion Library/Sources/Entitlments")]
    internal class MotionLibraryEntitlementDataSource : StudioDataSource<ClipEntitlement> {}

    [Serializable]
    internal class ClipEntitlement : IValuable
    {
        public string itemId;
        public string status;

        /// <summary>
        /// Reads the "item_id" and "status" fields of the JSON object and stores them as strings.
        /// </summary>
        public ClipEntitlement(JObject json) {
            this.itemId = json["item_id"].ToObject<string>();
            this.status = json["status"].ToObject<string>();
        }

        /// <summary>
        /// Only the exact text "PAID" counts as paid. Any other status, including null, counts as
        /// pending, so the two flags are always opposites.
        /// </summary>
        public bool   Paid  { get => this.status == "PAID"; }
        public bool   Pending { get => this.status != "PAID"; }

        public string AsValue() { return this.itemId; }
    }
}
