using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region {
    /// <summary>
    /// Polls the zoomed start and end times each frame and raises a UnityEvent when they change.
    /// </summary>
    public class ZoomChangedBehaviour : MonoBehaviour {
        private float _previousStart;
        private float _previousEnd;
        private bool _firedOnce;

        [SerializeField] private UnityEvent _zoomChanged;

        /// <summary>
        /// Clearing the flag makes the next Update fire once, even if the zoom is unchanged.
        /// </summary>
        private void OnEnable() {
            _firedOnce = false;
        }

        private void Update() {
            var s = MemoryBehavior.ZoomedStartTime;
            var e = MemoryBehavior.ZoomedEndTime;

            // Uses exact float comparison, so any change to either bound fires the event.
            if (_firedOnce && s == _previousStart && _previousEnd == e) return;

            _firedOnce = true;
            _previousStart = s;
            _previousEnd = e;
            _zoomChanged.Invoke();
        }
    }
}
