/*
 * Hides every active canvas for the number of milliseconds given as the second word of the command
 * line, then turns the same canvases back on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class DisableAllCanvacesForTime : CommandDefinitionLogBehaviour
    {
        List<Canvas> allCanvaces = new List<Canvas>();
        protected override string CommandString => "-CloseUIForMilliseconds {0}";

        protected override void Execute(string commandLine)
        {
            var split = commandLine.Split(' ');
            // Expects input such as "-CloseUIForMilliseconds 500". A missing or non-numeric word
            // makes this throw.
            int milliseconds = int.Parse(split[1]);
            allCanvaces.Clear();
            allCanvaces.AddRange(GameObject.FindObjectsOfType<Canvas>());
            // Only canvases whose own object is active are kept, so ones already hidden stay
            // hidden after the restore.
            allCanvaces.RemoveAll(c => !c.gameObject.activeSelf);
            allCanvaces.ForeachAct(c => c.gameObject.SetActive(false));
            Restore(milliseconds);
        }

        async void Restore(int time)
        {
            // The list is copied before the field is cleared, and only the copy is restored after
            // the await.
            var canvaces = new List<Canvas>(allCanvaces);
            allCanvaces.Clear();
            await Task.Delay(time);
            canvaces.ForeachAct(c => c.gameObject.SetActive(true));
        }

    }
}
