/*
 * Shows one body profile as an entry and finds the bin, if any, that wraps that profile. Each
 * frame the entry's indicators and toggle button are updated from that bin: whether it exists and
 * whether it has children. It also provides a one-letter short name and a tooltip with the name
 * and height.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.ActivityBar.Profile
{
    public class ProfileEntry : DataViewEntry<BodyModel>, IHaveSerializedProperty, IHaveBodyModel, ITooltipActor
    {
        [SerializeField] private DataSourceBin _bins;
        [SerializeField] private UI _ui;

        #region Properties

        public BodyModel Profile => Value;

        /// <summary>
        /// Looked up in the bins source on each read, so the result tracks bins added or removed
        /// since the last frame.
        /// </summary>
        public global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin MyBin => _bins.FindWrapped(Value);

        #region IHaveSerializedProperty

        public object Property => this;
        GameObject IHaveSerializedProperty.gameObject => base.gameObject;
        public void SaveProperty() { }

        #endregion

        #region Naming

        /// <summary>
        /// Gives the first character of the name, or "-" when the name is empty.
        /// </summary>
        public string ShortName => Value.name.Length > 0
            ? Value.name.Substring(0, 1)
            : "-";

        /// <summary>
        /// Height is multiplied by 100 for display; a TotalHeight of 1.75 shows as "175 cm".
        /// </summary>
        public string GetTooltip() => $"{Value.name}\n{Value.TotalHeight * 100.0f} cm";

        #endregion

        #endregion


        protected override void LateUpdatePerformance()
        {
            // Read once, so all four indicator updates use the same lookup.
            global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin myBin = MyBin;
            // A bin with children locks the entry, so the toggle works only when no bin exists or
            // the bin is empty.
            _ui.ToggleButton.interactable = myBin == null || myBin.Children.Count == 0;
            _ui.LockedIndicator.SetActive(myBin != null && myBin.Children.Count > 0);
            _ui.AddedIndicator.SetActive(myBin != null);
            _ui.NotAddedIndicator.SetActive(myBin == null);
        }

        [System.Serializable]
        public struct UI
        {
            public Button ToggleButton;
            public GameObject AddedIndicator;
            public GameObject NotAddedIndicator;
            public GameObject LockedIndicator;
        }
    }
}
