/*
 * Lists every prop from the prop data source as a setup prop entry, with no filter or naming
 * override of its own.
 */
using Jalvorix.Smartsuit.Studio;

using Studio.Scripts.Definitions.Performance;


using Jalvorix.Smartsuit;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Studio.Scripts.Definitions.DataSourceProvider;
using static SSRInfo;
using static SSRInfo.VRTransform;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionSetupPropsList : 
        DataSourceInstancer<Prop, Prop, VirtualProductionSetupPropEntry, DataSourceProp>
    {
       
    }
}
