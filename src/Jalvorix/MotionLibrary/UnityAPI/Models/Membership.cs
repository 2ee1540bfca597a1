/*
 * Membership record read from JSON by field name; grantTime and orgId are kept as strings.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class Membership : IGenesisModel {

        public string name;
        public string grantTime;
        public string orgId;
        public override string ToString() {
            return $"Membership name: {name} granted: {grantTime} orgId: {orgId}";
        }
    }
}
