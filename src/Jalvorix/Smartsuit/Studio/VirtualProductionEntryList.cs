/*
 * Declares two export lists, one of props and one of VR trackers. Each shows the items whose
 * IsLive matches _live, and shows nothing while _export is false.
 */
using Jalvorix.Smartsuit.Studio;

using Studio.Scripts.ActivityBar.ControlPanel;


using Studio.Scripts;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Performance;

using UnityEngine;

using static SSRInfo;
using static SSRInfo.VRTransform;


namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionActorPropList : DataSourceInstancer<Prop, Prop, VirtualProductionActorPropEntry, DataSourceProp>
    {
        [SerializeField] private BoolReference _live;
        [SerializeField] private BoolReference _export;

        private bool _previousExport;
        
        protected override string GetEntryName(Prop entry)
        {
            return entry.name;
        }

        protected override void OnStarted()
        {
            // Seeds the last seen export flag so the first LateUpdate does not refresh for no
            // reason.
            _previousExport = _export;
        }

        protected override bool AcceptEntry(Prop value) => value.IsLive == (bool)_live && (bool)_export;

        private void LateUpdate()
        {
            // AcceptEntry depends on _export, so a change must re-filter. For example, when
            // _export goes from false to true, the flag is updated and RefreshEntries re-runs
            // AcceptEntry. Only _export is polled here, so a change of _live alone triggers no
            // refresh.
            if (_previousExport == _export)
            {
                return;
            }

            _previousExport = _export;
            
            RefreshEntries();
        }
    }

    public class VirtualProductionActorTrackersList : DataSourceInstancer<VRTrackerHierarchy, VRTrackerHierarchy, VirtualProductionActorTrackerEntry, DataSourceVr>
    {
        [SerializeField] private BoolReference _live;
        [SerializeField] private BoolReference _export;
        private bool _previousExport;
        
        protected override void OnStarted()
        {
            _previousExport = _export;
        }

        protected override bool AcceptEntry(VRTrackerHierarchy value) => value.IsLive == (bool)_live && (bool)_export;

        private void LateUpdate()
        {
            if (_previousExport == _export)
            {
                return;
            }

            _previousExport = _export;
            
            RefreshEntries();
        }
    }
}
