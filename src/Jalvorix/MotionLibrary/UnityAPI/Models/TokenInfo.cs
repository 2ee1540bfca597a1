/*
 * Token details returned by Api.GetTokenInfo, filled from JSON by field name. ToString labels sub
 * as the user and includes the access token, so its output contains the token text.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {

    /// <summary>
    /// Token Information (client) related to a particular user.
    /// </summary>
    internal class TokenInfo: IGenesisModel {
        public string sub;
        public string scopes;
        public string expires_in;
        public string client_id;
        public string ip_address;
        public string access_token;

        public override string ToString() {
            return $"Token Info ({access_token}): user: {sub}, scopes: {scopes}" + 
                   $"\nExpires in: {expires_in}, Client ID: {client_id}, IP: {ip_address}";
        }
    }
}
