/*
 * Registers an open and a close command for every floating panel identity with the shared command
 * registry, and removes them again on disable. OnEnable rebuilds the set: it first calls OnDisable
 * to unregister and clear the previous commands, then creates and adds fresh ones. Start and the
 * first LateUpdate after the UI loader reports fully loaded each trigger that rebuild. Actor
 * panels get an open command that first assigns the first live actor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.CommandRegistry
{
    public class FloatingPanelCommandRegistry : MonoBehaviour
    {
        /// <summary>
        /// Holds exactly the commands added by the last rebuild, so OnDisable can remove those same
        /// instances.
        /// </summary>
        private readonly List<CommandDefinition> allCommands = new List<CommandDefinition>();

        private IEnumerable<FloatingPanelIdentity> _identities;

        [SerializeField] private DataSourceActors liveActors;
        [SerializeField] private global::Studio.Scripts.CommandRegistry.Shared.CommandRegistry _registry;

        /// <summary>
        /// Guards LateUpdate so its rebuild after loading happens only once.
        /// </summary>
        private bool registeredCommands;

        private void OnEnable()
        {
            // Enum values are fetched on the first call and reused by later rebuilds.
            _identities ??= GetValues<FloatingPanelIdentity>();

            // Clearing first keeps repeated OnEnable calls from stacking duplicate commands.
            OnDisable();

            foreach (var identity in _identities)
            {
                // The panel is captured by the closure, so the command targets the instance looked
                // up during this rebuild.
                if (FloatingPanel.Get(identity) is IStudioActorPanel panel)
                {
                    allCommands.Add(new CommandDefinition($"Panel Actor0 {identity} open", () =>
                    {
                        // With zero live actors an alert with a ttl of 2 is shown, and the panel
                        // is left as it was.
                        if (liveActors.Count == 0)
                        {
                            NotificationManager.I.ShowNotification(new NotificationOptions("No live Smartsuits available",
                                ttl: 2) { type = NotificationType.ALERT });

                            return;
                        }

                        panel.Actor = liveActors.Data[0].Actor;
                        SetPanelVisibility(identity, true);
                    }));
                }
                else
                {
                    allCommands.Add(new CommandDefinition($"Panel {identity} open", delegate ()
                    {
                        SetPanelVisibility(identity, true);
                    }));
                }

                allCommands.Add(new CommandDefinition($"Panel {identity} close", delegate ()
                {
                    SetPanelVisibility(identity, false);
                }));
            }

            foreach (var command in allCommands)
            {
                _registry.AddIfNotExist(command);
            }
        }

        private void Start()
        {
            OnEnable();
        }

        private void OnDisable()
        {
            foreach (var command in allCommands)
            {
                _registry.Remove(command);
            }

            allCommands.Clear();
        }

        private void LateUpdate()
        {
            // Polls every frame until the UI is fully loaded, then rebuilds so the commands
            // reflect the panels available at that point.
            if (!UI_Loader.FullyLoaded || registeredCommands)
            {
                return;
            }

            registeredCommands = true;
            OnEnable();
        }

        private static void SetPanelVisibility(FloatingPanelIdentity identity, bool visibility)
        {
            FloatingPanel.Get(identity).PanelVisibility = visibility;
        }

        private static void TogglePanel(FloatingPanelIdentity identity)
        {
            SetPanelVisibility(identity, !FloatingPanel.Get(identity).PanelVisibility);
        }

        private static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
