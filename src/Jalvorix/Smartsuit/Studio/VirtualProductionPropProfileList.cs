/*
 * Lists each prop profile from its data source as a selectable profile entry.
 */
using Studio.Scripts.Definitions.DataSourceProvider;

namespace Jalvorix.Smartsuit.Studio
{
    public class VirtualProductionPropProfileList : DataSourceInstancer<PropProfile, PropProfile, VirtualProductionPropProfileSelectEntry, DataSourcePropProfile>
    {

    }
}
