/*
 * A Unity component that flips a target object between active and inactive, and can hide its own
 * object at start.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region {
    public class ToggleActiveGameObject : MonoBehaviour {
        [SerializeField] private GameObject target;

        [SerializeField] private bool startDisabled;

        /// <summary>
        /// startDisabled deactivates this component's own object, not the target.
        /// </summary>
        void Start() {
            if (startDisabled) {
                gameObject.SetActive(false);
            }
        }

        public void Toggle() {
            target.SetActive(!target.activeSelf);
        }
    }
}
