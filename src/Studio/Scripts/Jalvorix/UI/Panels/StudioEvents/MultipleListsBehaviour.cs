/*
 * Reports through _onHaveItemsChange whether any of the listed instancers holds items, or, with
 * _reversed, whether none do. LateUpdate fires on the first frame after each enable and after that
 * only when the value flips.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    /// <summary>
    /// Serializable bool event, also used by other behaviours in this namespace.
    /// </summary>
    [System.Serializable]
    public class UnityEventBool : UnityEngine.Events.UnityEvent<bool>
    {
    }

    public class MultipleListsBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEventBool _onHaveItemsChange = new UnityEventBool();

        [SerializeField]
        private List<InstancerBase> _lists = new List<InstancerBase>();

        [SerializeField]
        private bool _reversed;

        private bool _previousValue;

        private bool _firedOnce;

        private void OnEnable()
        {
            _firedOnce = false;
        }

        private void LateUpdate()
        {
            // _firedOnce is cleared on enable, so the current state is sent once even if it has
            // not changed since the last disable.
            if(_firedOnce && _previousValue == CurrentValue) return;

            _firedOnce = true;
            _previousValue = CurrentValue;
            _onHaveItemsChange.Invoke(_previousValue);
        }

        /// <summary>
        /// True when at least one list has a Count above zero, or, reversed, only when none does.
        /// Counts 0 and 3 give true (reversed false); an empty _lists gives false (reversed true).
        /// </summary>
        private bool CurrentValue
        {
            get
            {
                if (_reversed)
                    return _lists.Count(i => i.Count > 0) == 0;
                return _lists.Count(i => i.Count > 0) > 0;
            }
        }
    }
}
