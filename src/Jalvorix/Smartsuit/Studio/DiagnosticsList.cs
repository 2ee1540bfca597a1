/*
 * Binds the diagnostics profile data source to a list of DiagnosticsPanel views, one per profile,
 * using only the inherited DataSourceInstancer behaviour.
 */
using Jalvorix.Smartsuit.Studio;

using Studio.Scripts;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.ActivityBar.ControlPanel;


using Studio.Scripts.Definitions.DataSourceProvider;

using UnityEngine;
using UnityEngine.UI;
using static SSRInfo.VRTransform;

namespace Jalvorix.Smartsuit.Studio
{    
    public class DiagnosticsList: DataSourceInstancer<DiagnosticsProfile, DiagnosticsProfile, DiagnosticsPanel, DiagnosticsProfileDataSource>
    {
    }
}
