/*
 * Supplies many SmartsuitStudioActorValuable entries drawn from a DataSourceActors source.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    public class ActorSourceProvider : DataSourceManyProvider<SmartsuitStudioActorValuable, DataSourceActors>
    {
    }
}
