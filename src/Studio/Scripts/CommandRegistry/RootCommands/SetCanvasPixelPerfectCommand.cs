/*
 * Sets pixelPerfect on every Canvas in the scene to the serialized _state and logs nothing. The
 * label reads "pixelperfect on" or "pixelperfect off" to match that state.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.RootCommands;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class SetCanvasPixelPerfectCommand : CommandDefinitionLogBehaviour
    {
        [SerializeField]
        bool _state;

        protected override string CommandString
        {
            get
            {
                if (!_state)
                {
                    return $"pixelperfect off";
                }
                return $"pixelperfect on";
            }
        }

        protected override void Execute(string commandLine)
        {
            foreach (var canvas in GameObject.FindObjectsOfType<Canvas>())
            {
                canvas.pixelPerfect = _state;
            }
        }
        
    }
}
