/*
 * Copies the organization entry's value into the shared publisher variable when SetPublisherValues
 * is called.
 */
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    public class SetPublisher : MonoBehaviour
    {
        [SerializeField] private PublisherVariable _variable = default;
        [SerializeField] private MotionLibraryOrganizationEntry orgEntry = default;

        public void SetPublisherValues()
        {
            _variable.Value = orgEntry.Value;
        }
    }
}
