/*
 * A user's public profile as returned by the profile route; name holds a nested Name, and ToString
 * prints each part on its own line.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class Profile:IGenesisModel {
        public string userId;
        public Name name;
        public string userName;
        public string email;

        public override string ToString() {
            return $"Public Profile user ID: {userId}" +
                   $"\nName: {name}" +
                   $"\nUser name: {userName}" +
                   $"\nEmail: {email}";
        }

    }
}
