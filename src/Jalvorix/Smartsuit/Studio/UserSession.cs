/*
 * Holds the signed-in user's id, team, email and analytics consent for serialization. Tokens and
 * their expiry times are marked NonSerialized, so they stay out of serialized output.
 */
using System;

namespace Jalvorix.Smartsuit.Studio
{
    [System.Serializable]
    public class UserSession
    {
        public string userId;
        public string storedTeamId;
        public string email;
        public CognitoHelper.ConsentState analyticsConsent;
        [NonSerialized] public string idToken;
        [NonSerialized] public string accessToken;
        [NonSerialized] public string refreshToken;
        [NonSerialized] public DateTime expirationTime;
        [NonSerialized] public DateTime refreshExpirationTime;
    }
}
