/*
 * Binds a Filter to a view entry and serves itself as its serialized property; saving does
 * nothing.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Studio.Scripts.ActivityBar.ControlPanel.Filters
{
    public class ControlPanelFilterEntry : DataViewEntry<Filter>, IHaveSerializedProperty
    {
        #region Properties

        public object Property => this;
        GameObject IHaveSerializedProperty.gameObject => base.gameObject;
        public void SaveProperty() { }

        #endregion

    }
}
