/*
 * Organization record from the organization list.
 */
namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class Organization : IGenesisModel {

        public long id;
        public string name;
        public string role;

        public override string ToString() {
            return $"Organization ID: {id}, name: {name}, role: {role}";
        }

        /// <summary>
        /// Two Organizations with the same id are equal even if name or role differ, and an
        /// instance of a subclass never equals one of this exact type.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null || this.GetType() != obj.GetType()) {
                return false;
            }

            return id.Equals(((Organization) obj).id);
        }
    }
}
