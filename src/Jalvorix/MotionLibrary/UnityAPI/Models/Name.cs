/*
 * Name parts of a user, nested inside Profile and filled from JSON by field name.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class Name:IGenesisModel {

        public string givenName;
        public string familyName;
        public string fullName;

        public override string ToString() {
            return $"Given: {givenName}, family: {familyName}, full: {fullName}";
        }

    }
}
