/*
 * Declares four lists, each pairing a data source with an entry view. Playback actors become setup
 * entries, while actors, VR trackers and props are each shown as screen labels through ILabelInfo,
 * so one label view type serves all three sources.
 */
using Jalvorix.Smartsuit.Studio;

using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.ActivityBar.ControlPanel;

using System.Runtime.CompilerServices;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using static SSRInfo;
using static SSRInfo.VRTransform;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionSetupList : DataSourceInstancer<SmartsuitStudioActorValuable, SmartsuitStudioActorValuable, VirtualProductionSetupEntry, DataSourcePlaybackActors> { }
    public class VirtualProductionLabelSmartsuitList : DataSourceInstancer<SmartsuitStudioActorValuable, ILabelInfo, VirtualProductionTrackerScreenLabel, DataSourceActors> { }
    public class VirtualProductionLabelTrackerList : DataSourceInstancer<VRTrackerHierarchy, ILabelInfo, VirtualProductionTrackerScreenLabel, DataSourceVr> { }
    public class VirtualProductionLabelPropList : DataSourceInstancer<Prop, ILabelInfo, VirtualProductionTrackerScreenLabel, DataSourceProp> { }
}
