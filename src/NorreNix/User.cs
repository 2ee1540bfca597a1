/*
 * Account-side data types: a Feature whose value is normalized to a bool or an Int32, a
 * LicenseFile of per-team licenses and expiry times, and a shared current User whose login flag is
 * set only by an Auth0 callback.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;


namespace NorreNix
{
    [Serializable]
    public class Feature: IValuable
    {
        public string id;
        public object value;
        public FeatureType type;

        public override string ToString()
        {
            string mesage = string.Format("Feature: {0}", type);
            if (value is null) return mesage;
            mesage += ": " + value.ToString() + " (" + value.GetType().Name + ")";
            return mesage;
        }

        public Feature(FeatureType type, object value)
        {
            this.type = type;
            // Booleans are kept as they are; any other value goes through Convert.ToInt32, so 3.7
            // becomes 4 and the string "5" becomes 5.
            this.value = value.GetType()==typeof(Boolean) ? value : Convert.ToInt32(value);
        }

        public string AsValue() { return id; }
    }

    public class LicenseFile
    {
        public string sub;

        public string teams;
        public List<TeamLicense> licenses;
        public Dictionary<string, int> teamExpiryTime;
        public int expiredLicenseTtl = -1;

        /// <summary>
        /// Sets an empty teamExpiryTime map and a ttl of -1, but leaves licenses unassigned.
        /// </summary>
        public LicenseFile(string sub, string teams)
        {

            this.sub = sub;
            this.teams = teams;

            this.teamExpiryTime = new Dictionary<string, int>();
            this.expiredLicenseTtl = -1;
        }

        public override string ToString()
        {
            return "License File for user " + sub + ": " + string.Join(", ", licenses);
        }
    }

    /// <summary>
    /// The account of the legacy login panel: signs in through Auth0, or stays a guest.
    /// </summary>
    public class User
    {
        public static User current = new User();

        public string username;
        public bool loggedIn;

        public void Login(string user, string password)
        {
            username = user;
            loggedIn = false;
            if (Auth0.I == null)
            {
                UnityEngine.Debug.LogWarning("No Auth0 instance to log in with");
                return;
            }
            // The flag is set only if the sign-in succeeded and username still equals user, so a
            // result that arrives after a later Login or LoginAsGuest is ignored.
            Auth0.I.Login(success => loggedIn = success && username == user, user, password);
        }

        public void LoginAsGuest()
        {
            username = null;
            loggedIn = false;
        }
    }
}
