/*
 * Binds the generic external-data-source instancer to actor values and playback tab entries,
 * adding no members of its own.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;

namespace Studio.Scripts.PlaybackSuitSelectorTabs
{
    public class ActorsList : ExternalDataSourceInstancer<SmartsuitStudioActorValuable, SmartsuitStudioActorValuable, PlaybackSuitSelectorTabEntry, DataSourceProvider<SmartsuitStudioActorValuable>>
    {

    }
}
