/*
 * Writes the current frame of each live actor and each playback actor to the USB logs folder, both
 * as packed binary and as Unity JSON. It then logs the file count and opens the folder. Live files
 * are prefixed frame_L_ and playback files frame_P_, each followed by the actor's hubID.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;
using NorreNix;
using Jalvorix.Smartsuit;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class SnapFrameToBinaryAndJsonCommand : CommandDefinitionLogBehaviour
    {
        protected override string CommandString => "snap test files";

        [SerializeField]
        DataSourceActors _actors;

        [SerializeField]
        DataSourceActors _playbackActors;
        
        protected override void Execute(string commandLine)
        {
            // Counts two files per actor, e.g. one live and one playback actor give "4 files
            // generated".
            int report = 0;

            foreach (var actor in _actors)
            {
                var frame = global::Jalvorix.Smartsuit.Actor2HubFrame.FromActor(actor.Actor, false);
                var bytes = Actor2HubFrame.PackFrame(frame);

                // Existing files are overwritten. Two actors with the same hubID in one list write
                // to the same names, and the later one wins.
                System.IO.File.WriteAllBytes(CrossPlatform.Path(SolutionManager.UsbLogsPath, $"frame_L_{actor.hubID}.bin"), bytes);
                // The same frame object feeds both files, so the binary and the JSON describe one
                // snapshot.
                var json = UnityEngine.JsonUtility.ToJson(frame);
                System.IO.File.WriteAllText(CrossPlatform.Path(SolutionManager.UsbLogsPath, $"frame_L_{actor.hubID}.json"), json);
                report += 2;
            }
            
            foreach (var actor in _playbackActors)
            {
                var frame = global::Jalvorix.Smartsuit.Actor2HubFrame.FromActor(actor.Actor, false);
                var bytes = Actor2HubFrame.PackFrame(frame);

                System.IO.File.WriteAllBytes(CrossPlatform.Path(SolutionManager.UsbLogsPath, $"frame_P_{actor.hubID}.bin"), bytes);
                var json = UnityEngine.JsonUtility.ToJson(frame);
                System.IO.File.WriteAllText(CrossPlatform.Path(SolutionManager.UsbLogsPath, $"frame_P_{actor.hubID}.json"), json);
                report += 2;
            }


            Logs.Add(new StringValuable()
            {
                value = $"{report} files generated"
            });
            
            CrossPlatform.OpenInExplorer(SolutionManager.UsbLogsPath);
        }
    }
}
