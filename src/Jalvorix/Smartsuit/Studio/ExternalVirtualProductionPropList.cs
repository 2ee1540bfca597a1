
/*
 * Lists props from a by-bool prop provider as setup prop entries.
 */
using Studio.Scripts.Definitions.DataSourceProvider;

using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExternalVirtualProductionPropList : ExternalDataSourceInstancer<Prop, Prop, VirtualProductionSetupPropEntry, DataSourceProviderPropsByBool>
    {
        [SerializeField] private BoolReference vpOn;

        /// <summary>
        /// Playback props are always listed, and other props only while vpOn is true.
        /// </summary>
        protected override bool AcceptEntry(Prop value) => value.IsPlayback || (bool)vpOn;
    }
}
