/*
 * Single scene component that rebroadcasts its Update and LateUpdate calls as events and starts
 * coroutines for other objects. Awake sets the static instance, so an engine present at load is
 * available before any Start runs, including StudioBehavior's subscription check.
 */
using UnityEngine;
using System.Collections;

namespace Jalvorix.Smartsuit.Studio
{
    public class StudioEngine : MonoBehaviour
    {
        public static StudioEngine I;

        void Awake()
        {
            // Each Awake overwrites I, so if several engines exist the last one to wake is used.
            I = this;
        }

        public delegate void StudioEngineDelegate();
        public event StudioEngineDelegate UpdateAnyway;
        public event StudioEngineDelegate LateUpdateAnyway;

        void Start()
        {
        }
        
        void Update()
        {
            // Invoking an event with no subscribers would throw, so it is checked for null first.
            if (UpdateAnyway != null) 
                UpdateAnyway();
        }

        void LateUpdate()
        {
            if (LateUpdateAnyway != null) 
                LateUpdateAnyway();
        }

        /// <summary>
        /// The coroutine runs on this object and therefore stops if the engine is disabled or
        /// destroyed.
        /// </summary>
        public void RunCoroutine(IEnumerator func)
        {
            StartCoroutine(func);
        }
    }
}
