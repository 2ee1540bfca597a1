/*
 * Holds the currently selected diagnostics profile for child components.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.ActivityBar.ControlPanel.Selection
{
    public class DiagnosticProfileSelection : SelectionBehaviour<DiagnosticsProfile>
    {
    }
}
