using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.Shared
{
    /// <summary>
    /// CommandDefinitionLogBehaviour
    /// Use this base class when you want to add logging to your command
    /// </summary>
    public abstract class CommandDefinitionLogBehaviour : CommandDefinitionBehaviour
    {
        [SerializeField] private StudioStringData _logs;
        /// <summary>
        /// Sealed as true so every logging command reports output; subclasses cannot turn it off.
        /// </summary>
        protected sealed override bool HasOutput { get; } = true;

        /// <summary>
        /// Subclasses write their command output through this log data.
        /// </summary>
        protected StudioStringData Logs => _logs;
    }
}
