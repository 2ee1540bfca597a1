/*
 * Switches every ActorPersonalities object found in the scene to the MINIFIG persona. Only objects
 * present at the time of the run are changed.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.RootCommands;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class SetLegoPersonalityCommand : CommandDefinitionBehaviour
    {
        protected override string CommandString => "Enable lego persona";

        protected override void Execute(string commandLine)
        {
            foreach (var personality in GameObject.FindObjectsOfType<ActorPersonalities>())
            {
                personality.SetPersonality(Persona.MINIFIG);
            }
        }
    }
}
