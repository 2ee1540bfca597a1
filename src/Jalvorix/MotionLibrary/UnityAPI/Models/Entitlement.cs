/*
 * Entitlement record read from merchant entitlement lists. AsValue exposes itemExtId as its
 * IValuable value. The constructor that takes a JObject has an empty body.
 */
using System;
using Newtonsoft.Json.Linq;
using Jalvorix.Smartsuit;

namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    [Serializable]
    internal class Entitlement : IGenesisModel, IValuable {

        public long orgId;
        public string itemExtId;
        public DateTime grantTime;

        public Entitlement(JObject json) {
            
        }

        public override string ToString() {
            return $"Organization: {orgId}, Item external ID: {itemExtId} and grant time: {grantTime}";
        }

        public string AsValue() {
            return itemExtId;
        }
    }
}
