namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using global::Jalvorix.MotionLibrary;
    using UnityEngine;

    /// <summary>
    ///     Sets the bool variable to true once a token and a team id are available.
    /// </summary>
    public class SetMotionLibraryAvailability : MonoBehaviour
    {
        [SerializeField]
        private BoolVariable _variable;

        protected void Update()
        {
            // Only checked while false, so once true this never sets it back to false.
            if (_variable.Value == false)
            {
                // Both a token and a team id are needed; an empty string counts as missing.
                bool isAvailable = !string.IsNullOrEmpty(GenesisUtilities.GetToken()) && !string.IsNullOrEmpty(GenesisUtilities.GetTeamId());
                _variable.Value = isAvailable;
            }
        }
    }
}
