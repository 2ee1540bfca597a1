/*
 * Shows string values from their source provider as command-log entries; all behaviour comes from
 * the generic instancer base class.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.DataSourceProvider;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.CommandRegistry.UI
{
    public class StringValuableList : ExternalDataSourceInstancer<StringValuable, StringValuable, CommandLogsEntry, StringValuableSourceProvider>
    {
    }
}
