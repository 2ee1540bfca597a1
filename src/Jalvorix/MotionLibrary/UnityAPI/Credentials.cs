/*
 * Holds the auth code and access token that Api reads. They change only through the two setters,
 * and SignedIn is true for any non-empty access token.
 */
namespace Jalvorix.MotionLibrary.UnityAPI {
    internal class Credentials {

        public string AuthCode { get; private set; }
        public string AccessToken { get; private set; }
        public string Secret { get; private set; }

        public bool SignedIn => !string.IsNullOrEmpty(AccessToken);

        public void SetAuthCode(string authCode) {
            this.AuthCode = authCode;
        }

        public void SetAccessToken(string accessToken) {
            this.AccessToken = accessToken;
        }

    }
}
