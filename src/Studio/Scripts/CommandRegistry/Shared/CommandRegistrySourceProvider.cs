/*
 * Exposes an assigned command registry as a data source of command definitions.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.CommandRegistry.Shared
{
    /// <summary>
    /// CommandRegistrySourceProvider
    /// </summary>
    public class CommandRegistrySourceProvider : DataSourceProvider<CommandDefinition>
    {
        public CommandRegistry _Registry;
        public override StudioDataSource<CommandDefinition> Source => _Registry;

        /// <summary>
        /// Passes the whole query unchanged to the registry's Execute.
        /// </summary>
        public void ExecuteAll(string query)
        {
            _Registry.Execute(query);
        }
    }
}
