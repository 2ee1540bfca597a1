/*
 * Compares the given settings view with one configured target view. It invokes _onMatch when they
 * are equal and _onNotMatch otherwise, so exactly one of the two events fires per call.
 */
using Studio.Scripts.Live.Preset;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Live.UI
{
    public class LiveSettingsViewComparisonBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEvent _onMatch;
        [SerializeField] private UnityEvent _onNotMatch;
        [SerializeField] private LivePresetSettingsView _target;

        public void Compare(LivePresetSettingsView view)
        {
            if (view == _target)
            {
                _onMatch.Invoke();
            }
            else
            {
                _onNotMatch.Invoke();
            }
        }
    }
}
