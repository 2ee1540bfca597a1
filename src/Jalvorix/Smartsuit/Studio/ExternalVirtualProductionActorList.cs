/*
 * Lists actors from a by-bool actor provider as VirtualProductionSetupEntry views, with the
 * inherited external instancer's filtering and naming.
 */
using Studio.Scripts.Definitions.DataSourceProvider;

using static SSRInfo.VRTransform;

using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExternalVirtualProductionActorList : ExternalDataSourceInstancer<SmartsuitStudioActorValuable, SmartsuitStudioActorValuable, VirtualProductionSetupEntry, DataSourceProviderActorsByBool>
    {
    }
}
