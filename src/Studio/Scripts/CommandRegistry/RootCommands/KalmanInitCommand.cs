/*
 * Asks every actor in _actors to re-initialise its Kalman filter. It then polls, each frame, the
 * request that CommandSender tracks for the result and writes progress into one log entry. A
 * second run is refused while a request is still being tracked.
 */
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.RootCommands;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class KalmanInitCommand : CommandDefinitionLogBehaviour
    {
        [SerializeField]
        private DataSourceActors _actors;
        
        protected override string CommandString => "init kalman";
        private StringValuable _logMessage;
        /// <summary>
        /// Holds the key returned for the last actor only, so with several actors only that actor's
        /// request is polled.
        /// </summary>
        private string keyId;
        private bool _runningCommand;
        protected override void Execute(string commandLine)
        {
            if (_runningCommand)
            {
                Logs.Add(new StringValuable()
                {
                    value = "Command already running. Please wait."
                });
                return;
            }
            // With no actors the flag stays false, so Update never polls and the message below
            // explains why.
            _runningCommand = _actors.Count > 0;
            foreach (var actor in _actors)
            {
                keyId = actor.Actor.ReInitKalman(actor.Actor.kalmanInit);
            }

            _logMessage = new StringValuable();
            if (!_runningCommand)
            {
                _logMessage.value = "You need a live suit to run the command";
            }
            Logs.Add(_logMessage);
        }

        private void Update()
        {
            if (!_runningCommand)
            {
                return;
            }
            
            var reqInfo = CommandSender.I.GetRequestInfo(keyId);
            // Success and a final failure both clear the flag, which ends polling and allows a new
            // run. While a retry is still possible the flag stays set.
            if (reqInfo.Succeeded())
            {
                _logMessage.value = "Success!";
                _runningCommand = false;
                return;

            }

            if (reqInfo.CanTryAgain())
            {
                _logMessage.value = "In sending queue...";
                return;
            }
            _logMessage.value = "Failed...";
            _runningCommand = false;

        }
        
        
    }
}
