/*
 * Starts a Unity Ping to a fixed host and checks it from a coroutine every 0.05 seconds until it
 * finishes. It then writes the round-trip time to the Unity console rather than to a command log.
 */
using System.Collections;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class PingCommand : CommandDefinitionBehaviour
    {
        protected override bool HasOutput => true;
        protected override string CommandString => "Ping 192.168.3.190";
        
        protected override void Execute(string commandLine)
        {
            StartCoroutine(StartPing("192.168.3.190"));
        }

        IEnumerator StartPing(string ip)
        {
            var wait = new WaitForSeconds(0.05f);
            Ping p = new Ping(ip);
            while (p.isDone == false)
            {
                yield return wait;
            }
            
            // p.time is Unity's round-trip value in milliseconds.
            Debug.Log($"Ping completed in {p.time}");
        }
    }
}
