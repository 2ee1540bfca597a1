/*
 * Shows a clickable notification for the attached Smartsuit actor while it reports needing a gyro
 * calibration, checking again every frame in LateUpdate. It cancels that notification once
 * calibration is no longer needed, the actor's TTL is zero or below, or the component is disabled.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio
{
    public class SmartsuitGyroBiasNotification : StudioActorBehavior<SmartsuitStudioActor>
    {
        Notification _notification;
        public UnityEvent onOpenPanel;
        void LateUpdate()
        {
            // A TTL at or below zero takes precedence over the calibration flag: any open
            // notification is cancelled and no new one is shown.
            if (actor.TTL <= 0)
            {
                if (_notification)
                {
                    _notification.Cancel();
                }
                return;
            }
            
            // Without this check, a new notification would be created every frame while
            // calibration stays pending.
            if (_notification && actor.NeedsGyroCalibration)
                return;
            
            
            if(actor.NeedsGyroCalibration)
            {
                // When clicked, the notification fires onOpenPanel and then shows the gyro bias
                // panel bound to this actor. If that panel is missing or is not an
                // IStudioActorPanel, it logs an error instead.
                _notification = NotificationManager.I.ShowNotification(new NotificationOptions($"The Smartsuit {actor.HubID} needs to do a Gyro calibration. Click this message to continue", float.MaxValue, () =>
                {
                    onOpenPanel.Invoke();
                    if (FloatingPanel.Get(FloatingPanelIdentity.GYRO_BIAS_UPGRADE) is IStudioActorPanel panel)
                    {
                        panel.PanelVisibility = true;
                        panel.Actor = actor;
                        return;
                    }
                    Debug.LogError($"Can't open panel {FloatingPanelIdentity.GYRO_BIAS_UPGRADE}");
                }));
            }
            else
            {
                if (_notification)
                {
                    _notification.Cancel();
                }
            }
        }

        /// <summary>
        /// Cancelling here keeps the message from outliving the component.
        /// </summary>
        void OnDisable()
        {
            if (_notification)
            {
                _notification.Cancel();
            }
        }
    }
}
