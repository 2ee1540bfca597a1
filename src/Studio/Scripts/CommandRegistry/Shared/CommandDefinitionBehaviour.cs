/*
 * Unity component base that builds one command definition from a subclass's text and callback,
 * registers it while enabled, removes it when disabled, and refreshes its text each frame.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.CommandRegistry.Shared
{
    /// <summary>
    /// CommandDefinitionBehaviour
    /// </summary>
    public abstract class CommandDefinitionBehaviour : MonoBehaviour
    {
        [SerializeField] private CommandRegistry _registry;

        private CommandDefinition _definition;

        protected abstract void Execute(string commandLine);

        protected abstract string CommandString { get; }
        protected virtual bool HasOutput => false;
        protected virtual bool HasParameters => false;

        public bool hasVariables { get; }

        protected void OnEnable()
        {
            // Built only once, so re-enabling re-adds the same definition object.
            if (_definition == null)
            {
                _definition = new CommandDefinition(CommandString, Execute, HasOutput, HasParameters);
            }

            // Start calls OnEnable again after Unity already did; this check keeps the definition
            // from being added twice.
            if (!_registry.Contains(_definition))
            {
                _registry.Add(_definition);
            }
        }

        protected void Start()
        {
            OnEnable();
        }

        protected void OnDisable()
        {
            _registry.Remove(_definition);
        }

        protected void LateUpdate()
        {
            // Copies the text every frame so a subclass whose CommandString changes at runtime
            // keeps its registry entry current.
            _definition.commandString = CommandString;
        }

    }
}
