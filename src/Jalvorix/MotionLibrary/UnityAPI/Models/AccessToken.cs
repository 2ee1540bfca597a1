/*
 * Token response fields, named as in the JSON and filled by Result<AccessToken> through
 * JObject.ToObject; expires_in is kept as a string.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {

    internal class AccessToken : IGenesisModel {

        public string access_token;
        public string token_type;
        public string expires_in;
        public string user;
        public string display_name;

        public override string ToString() {
            return "Access Token: " + access_token + " (" + token_type + "). Expires in: " + expires_in;
        }
    }
}
