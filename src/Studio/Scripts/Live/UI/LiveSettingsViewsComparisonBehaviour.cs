/*
 * Checks whether the given settings view is in a configured list of target views. It fires
 * _onMatch when the list contains the view and _onNotMatch otherwise, so each call fires exactly
 * one event.
 */
using System.Collections.Generic;
using Studio.Scripts.Live.Preset;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Live.UI
{
    public class LiveSettingsViewsComparisonBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEvent _onMatch;
        [SerializeField] private UnityEvent _onNotMatch;
        [SerializeField] private List<LivePresetSettingsView> _targets;

        public void Compare(LivePresetSettingsView view)
        {
            // List Contains uses default equality, so an empty target list always leads to
            // _onNotMatch.
            if (_targets.Contains(view))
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
