/*
 * Holds a static instance and polls each frame until both a token and a team id are available. It
 * then initializes once: it resets and initializes the DependencyInitializer, runs every IInit,
 * arranges for them to rerun whenever the team id changes, and raises _onInitialize. OnUpdate is
 * raised every frame, and dependencies are disposed on destroy.
 */
using System.Collections.Generic;
using Jalvorix.MotionLibrary;
using Studio.Scripts.MotionLibrary.Functions;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime
{
    public class MotionLibraryRuntime : SerializedMonoBehaviour
    {
        public delegate void SimpleEvent();
        public event SimpleEvent OnUpdate;
        [SerializeField] StringAlwaysRaiseVariable _teamId;
        internal string TeamId => _teamId.Value;
        /// <summary>
        /// Set in Awake; with several instances, the last one to wake wins.
        /// </summary>
        public static MotionLibraryRuntime I;
        private bool _initializedOnce = false;

        [SerializeField] private UnityEvent _onInitialize;

        private void Awake()
        {
            I = this;
        }

        [SerializeField] private List<IInit> _initializers = new();

        void Initialize()
        {
            // Clear comes before Init so that initialization starts from an empty dependency set.
            DependencyInitializer.Clear();
            DependencyInitializer.Init();
            _initializers.ForeachAct(i => i?.Init());
                
            // Added only once because Initialize runs once. It reruns every initializer for each
            // team id change.
            _teamId.OnChange.AddListener(value =>
            {
                _initializers.ForeachAct(i => i?.Init());
            });

            _onInitialize.Invoke();
        }

        protected void Update()
        {
            // The _initializedOnce flag ensures initialization happens once, on the first frame
            // where both the token and the team id are non-empty.
            if (!_initializedOnce && !string.IsNullOrEmpty(GenesisUtilities.GetToken()) && !string.IsNullOrEmpty(GenesisUtilities.GetTeamId()))
            {
                _initializedOnce = true;
                Initialize();
            }
            
            // Raised every frame, including frames before initialization.
            OnUpdate?.Invoke();
        }

        private void OnDestroy()
        {
            DependencyInitializer.Dispose();
        }
    }
}
