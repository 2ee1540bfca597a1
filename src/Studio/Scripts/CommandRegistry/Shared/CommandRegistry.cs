/*
 * Stores command definitions in a data-source asset and dispatches typed text to them. Each
 * CommandDefinition wraps an action that receives the full typed text. The parameterless-action
 * constructor adapts its action by ignoring that text.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.Shared
{
    [CreateAssetMenu(fileName = "CommandRegistry.Asset", menuName = "Studio/Sources/Command Registry", order = 2)]
    public class CommandRegistry : StudioDataSource<CommandDefinition>
    {
        public void Execute(string commandString)
        {
            foreach (var commandDefinition in Data)
            {
                // The typed text must be a case-insensitive prefix of the command, so typing he
                // runs both help and hello, an empty string runs every command, and help me runs
                // nothing named help.
                if (commandDefinition.commandString.ToLowerInvariant().StartsWith(commandString.ToLowerInvariant()))
                {
                    commandDefinition.Execute(commandString);
                }
            }
        }
    }

    [Serializable]
    public class CommandDefinition : IValuable
    {
        public bool   hasParameters;
        public string commandString;
        public bool   hasOutput;

        private readonly Action<string> action;

        public CommandDefinition(string inCommandString, Action<string> inAction, bool inHasOutput = false,
            bool inHasParameters = false)
        {
            commandString = inCommandString;
            action        = inAction;
            hasOutput     = inHasOutput;
            hasParameters = inHasParameters;
        }

        public CommandDefinition(string inCommandString, Action inAction, bool inHasOutput = false,
            bool inHasParameters = false)
        {
            commandString = inCommandString;
            action        = (value) => inAction();
            hasOutput     = inHasOutput;
            hasParameters = inHasParameters;
        }

        public void Execute(string commandLine)
        {
            action(commandLine);
        }

        /// <summary>
        /// Splits the stored command string on single spaces, not the executed text; say hi gives
        /// say and hi.
        /// </summary>
        public string[] Arguments => commandString.Split(' ');


        public string AsValue()
        {
            return commandString;
        }
    }
}
