/*
 * Lists calibration poses from their data source, showing one entry per pose; each entry exposes
 * itself as its serialized property.
 */
using Studio.Scripts.Definitions;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions.DataSourceProvider;
using UnityEngine;

namespace  Jalvorix.Smartsuit.Studio.Filters{

    public class CalibrationPoseEntry : DataViewEntry<global::CalibrationPose>, global::Studio.Scripts.Definitions.IHaveSerializedProperty
    {
        /// <summary>
        /// The entry object itself is what callers receive as the property.
        /// </summary>
        public object Property => this;

        public void SaveProperty()
        {
        }

        /// <summary>
        /// Explicitly satisfies the interface by returning the base class's gameObject.
        /// </summary>
        GameObject global::Studio.Scripts.Definitions.IHaveSerializedProperty.gameObject => base.gameObject;
    }

    public class CalibrationPoseList : DataSourceInstancer<global::CalibrationPose, global::CalibrationPose, CalibrationPoseEntry, global::CalibrationPoseDataSource>
    {
    }
}
