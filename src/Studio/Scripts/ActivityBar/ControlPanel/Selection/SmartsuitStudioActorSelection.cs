/*
 * Holds the currently selected actor valuable for child components.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.ActivityBar.ControlPanel.Selection
{
    public class SmartsuitStudioActorSelection : SelectionBehaviour<SmartsuitStudioActorValuable>
    {
    }
}
