/*
 * Sets a geographic location on every live actor from a command line of the form "-setlocation lat
 * lon". Execute parses the two numbers and asks the mags source for geo info at that point. It
 * then hands the info to each actor's ApplyGeoInfo with a success callback and a failure callback.
 * Each outcome is written to the command log and shown as a notification. Any exception thrown
 * along the way is only logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using UnityEngine;

namespace Studio.Scripts.CommandRegistry.RootCommands
{
    public class WriteLocationSettingsCommand : CommandDefinitionLogBehaviour
    {
        /// <summary>
        /// Assigned through Unity serialization; each element exposes an Actor that receives the
        /// geo info.
        /// </summary>
        [SerializeField] private DataSourceActors liveActors;
        /// <summary>
        /// Re-read from the DataSourceManager singleton on every access rather than cached.
        /// </summary>
        protected DataSource Sources => DataSourceManager.I.sources;
        protected override void Execute(string commandLine)
        {
            try
            {   
                // For "-setlocation 51.5 -0.1" this yields ["-setlocation", "51.5", "-0.1"], so
                // the numbers sit at indices 1 and 2; a doubled space yields an empty word, which
                // fails to parse.
                var commandWords = BreakDown(commandLine);
                // float.Parse uses the invariant culture, so "51.5" reads the same in any
                // locale; a missing word throws IndexOutOfRange and a bad number throws
                // FormatException, both landing in the catch below.
                var latitude = float.Parse(commandWords[1], CultureInfo.InvariantCulture);
                var longitude = float.Parse(commandWords[2], CultureInfo.InvariantCulture);

                foreach (var actor in liveActors)
                {
                    // Looked up inside the loop, so the same coordinates are queried once per
                    // actor.
                    var newInfo = Sources.mags.GetGeoInfo(latitude, longitude);
                    actor.Actor.ApplyGeoInfo(newInfo,info =>
                    {
                        // Success requires every one of the five returned fields to match the sent
                        // values exactly, using exact float equality; any difference takes the
                        // failure branch.
                        if (info.latitude == newInfo.latitude &&
                            info.longitude == newInfo.longitude &&
                            newInfo.earthMagFieldX == info.earthMagFieldX &&
                            newInfo.earthMagFieldZ == info.earthMagFieldZ &&
                            newInfo.gravity == info.gravity)
                        {
                            Logs.Add(new StringValuable
                            {
                                value = $"Your location is now set to {latitude}, {longitude} - {actor.Actor.HubID}"
                            });
                            
                            NotificationManager.I.ShowNotification(
                                new NotificationOptions($"Your location is now set to {latitude}, {longitude} - {actor.Actor.HubID}"));;
                        }
                        else
                        {
                            Logs.Add(new StringValuable
                            {
                                value =$"Failed to apply your location to Smartsuit {actor.Actor.HubID}"
                            });
                            
                            NotificationManager.I.ShowNotification(new NotificationOptions(
                                    $"Failed to apply your location to Smartsuit {actor.Actor.HubID}",
                                    type: NotificationType.ERROR));
                        }
                    },()=>
                    {
                        Logs.Add(new StringValuable
                        {
                            value =$"Failed to apply your location to Smartsuit {actor.Actor.HubID}"
                        });
                            
                        NotificationManager.I.ShowNotification(new NotificationOptions(
                            $"Failed to apply your location to Smartsuit {actor.Actor.HubID}",
                            type: NotificationType.ERROR));
                    });
                }
            }
            catch(Exception e)
            {
                // Actors handled before the exception keep their result, and this path logs the
                // message without showing a notification.
                Logs.Add(new StringValuable
                {
                    value = $"Failed to apply... {e.Message}"
                });
            }
        }

        public IReadOnlyList<string> BreakDown(string text)
        {
            // Splits on single spaces only, with no trimming or removal of empty entries.
            return text.Split(' ');
        }

        protected override bool HasParameters { get; } = true;

        /// <summary>
        /// The two placeholders correspond to the latitude and longitude words parsed in Execute.
        /// </summary>
        protected override string CommandString { get; } = "-setlocation {0} {1}";
    }
}
