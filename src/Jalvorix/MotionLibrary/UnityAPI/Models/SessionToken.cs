/*
 * Session token response read from JSON by field name; expires_in stays a string.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {

    internal class SessionToken:IGenesisModel {
        public string session_token;
        public string user;
        public string expires_in;

        public override string ToString() {
            return $"Session token: {session_token}, user: {user} (expires: {expires_in})";
        }
    }
}
