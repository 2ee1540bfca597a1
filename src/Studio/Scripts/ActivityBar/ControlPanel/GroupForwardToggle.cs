/*
 * Shows and sets one combined visibility state over two inspector-assigned groups, bins and props.
 * Reading gives the highest state found in either group; writing pushes the same value to every
 * member of both.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    public class GroupForwardToggle : MonoBehaviour, IHaveSerializedProperty
    {
        [SerializeField] private DataSourceBin _bins;
        [SerializeField] private DataSourceProp _props;

        #region Properties

        public int VisibilityState
        {
            get
            {
                // With both groups empty the state is 0.
                if (_bins.Count + _props.Count == 0) return 0;

                // Starting at 0 means a result is never below 0; for example, bin states 1 and 2
                // with a prop at 0 give 2.
                var state = 0;

                foreach (var bin in _bins)
                {
                    if (bin.VisibilityState > state)
                        state = bin.VisibilityState;
                }

                foreach (var bin in _props)
                {
                    if (bin.VisibilityState > state)
                        state = bin.VisibilityState;
                }

                return state;
            }

            // Overwrites every bin and prop alike, so differing states are lost after a set.
            set
            {
                foreach (var bin in _bins)
                {
                    bin.VisibilityState = value;
                }

                foreach (var bin in _props)
                {
                    bin.VisibilityState = value;
                }
            }
        }

        #region IHaveSerializedProperty

        public object Property => this;
        GameObject IHaveSerializedProperty.gameObject => base.gameObject;
        public void SaveProperty() { }

        #endregion

        #endregion
    }
}
