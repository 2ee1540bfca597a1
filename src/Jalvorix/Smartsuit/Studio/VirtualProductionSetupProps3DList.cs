/*
 * Shows props as 3D views: all props once virtual production has started, and only playback props
 * before that.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Definitions.DataSourceProvider;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionSetupProps3DList : DataSourceInstancer<Prop, Prop, VirtualProductionSetupProp3Dview, DataSourceProp> 
    {
        [SerializeField] private BoolReference _vpStarted;

        [SerializeField] private bool useFriendlyName;
       

        protected override bool AcceptEntry(Prop value) => _vpStarted || value.IsPlayback;

        protected override string GetEntryName(Prop entry)
        {
            // Builds the suffix, the prop name and the last three uuid characters joined by
            // underscores. For example, suffix "P", name "Cube" and a uuid ending in "7c2" give
            // "P_Cube_7c2".
            return _entrySuffix + "_" + entry.name +"_"+ entry.uuid.Substring(entry.uuid.Length-3);
        }
    }
}
