using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using Jalvorix;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public class BrainBehavior : MonoBehaviour
    {
        public BoolVariable machineLearningInitialized;
        public ModelSettings[] models;

        /// <summary>
        /// Set in Awake, so it refers to the most recently awoken instance.
        /// </summary>
        public static BrainBehavior I;

        [System.Serializable]
        public struct ModelSettings
        {
            public string modelPath;
            public string inputNode;
            public string outputNode;
        }

        public IBrain Brain { get; private set; }

        private void Awake()
        {
            I = this;
        }

        // Use this for initialization
        void Start()
        {
            Brain = BrainFootManager.GetBrainFoot(models);
            // OnEnable checks this flag because Unity calls OnEnable before Start on first
            // activation, so the brain is built only once there.
            started = true;
        }

        private bool started;

        private void OnEnable()
        {
            // Rebuilds only when re-enabled after Start, once OnDisable has nulled Brain.
            if (started && Brain == null)
            {
                Brain = BrainFootManager.GetBrainFoot(models);
            }
        }

        [StudioGenericMethod]
        public void RestartBrain()
        {
            // Closes the old brain's sessions before replacing it.
            Brain?.Shutdown();
            Brain = BrainFootManager.GetBrainFoot(models);
        }

        void Update()
        {
            var machineLearning = Brain != null;
            // Writes the flag only when it differs from the current state.
            if (machineLearningInitialized.Value != machineLearning)
            {
                machineLearningInitialized.Value = machineLearning;
            }
        }

        private void OnDestroy()
        {
            Brain?.Shutdown();
            Brain = null;
        }

        private void OnDisable()
        {
            Brain?.Shutdown();
            Brain = null;
            // Cleared here because Update does not run while the component is disabled.
            machineLearningInitialized.Value = false;
        }
    }
}
