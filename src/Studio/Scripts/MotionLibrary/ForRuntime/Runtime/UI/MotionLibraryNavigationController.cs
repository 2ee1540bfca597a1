/*
 * Shows one panel at a time: each switch first invokes the shared clear event, then the UnityEvent
 * whose key matches, and Start applies DefaultKey this way.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    ///     Used for managing navigation between 2 or more panels uses Unityevents for easy referencing
    ///     in unity inspector.
    /// </summary>
    public class MotionLibraryNavigationController : MonoBehaviour
    {
        public NavigationEvent       ClearNavigationEvent;
        public string                DefaultKey = "Search";
        public List<NavigationEvent> NavigationEvents;

        private void Start()
        {
            SetNavigationPanel(DefaultKey);
        }

        public void Clear()
        {
            ClearNavigationEvent.Event?.Invoke();
        }

        /// <summary>
        /// Clear runs before the search, so an unknown key leaves every panel cleared and only logs
        /// an error; with duplicate keys only the first matching entry fires.
        /// </summary>
        public void SetNavigationPanel(string Key)
        {
            Clear();
            for (var i = 0; i < NavigationEvents.Count; i++)
                if (Key == NavigationEvents[i].Key)
                {
                    NavigationEvents[i].Event?.Invoke();
                    return;
                }

            Debug.LogError("Couldn't Find any NavigationEvent with Key:" + Key);
        }

        [System.Serializable]
        public class NavigationEvent
        {
            public string Key;
            public UnityEvent Event;
        }
    }
}
