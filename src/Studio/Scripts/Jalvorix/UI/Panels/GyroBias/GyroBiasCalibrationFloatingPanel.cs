/*
 * Drives a gyro bias calibration panel for a suit actor through one integer state. Setting the
 * state to 2 sends a calibration request to the actor and resets a progress timer, which
 * LateUpdate advances while the state stays 2. The reply callback checks each sensor the actor
 * knows against the reply. If every check passes, it flags the actor and waits for frames before a
 * hard restart that sets state 3. Otherwise the state becomes 4.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.GyroBias
{
    public class GyroBiasCalibrationFloatingPanel : FloatingPanel, IHaveSerializedProperty, IStudioActorPanel, IStudioPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.GYRO_BIAS_UPGRADE;
        [SerializeField] private int _state;
        [SerializeField] private float currentProgressTime;
        [SerializeField] private float totalProgressTime = 13;
        /// <summary>
        /// Elapsed time divided by the total, so with the default 13, 6.5 seconds gives 0.5. It is
        /// not clamped, so it can go above 1.
        /// </summary>
        public float Progress => currentProgressTime / totalProgressTime;

        public int PanelState
        {
            [UsedImplicitly]
            get => _state;
            set
            {
                _state = value;

                // Only the value 2 has side effects; any other value is just stored.
                if (_state == 2)
                {
                    Actor.CalibrateGyroBias(frame =>
                    {
                        var success = true;
                        Debug.Log("Response Sensors: " + frame.sensors.Length);
                        Debug.Log("Known Sensors: " + Actor.CurrentState.sensors.Length);
                        foreach (var sensor in Actor.CurrentState.sensors)
                        {
                            var foundData = false;
                            foreach (var mcu in frame.sensors)
                            {
                                if (mcu.addr != sensor.addr) continue;
                                foundData = true;

                                // A sensor fails unless its reply's magnetometer x is exactly 1. A
                                // sensor missing from the reply only logs a warning and does not
                                // fail.
                                if (mcu.magnetometer.x != 1f)
                                {
                                    Debug.LogWarning("Didn't succeed for " + sensor.addr);
                                    success = false;
                                }
                                break;
                            }

                            if (!foundData) Debug.LogWarning("Couldn't find response for sensor: " + sensor.addr);
                            // Checking stops at the first failing sensor.
                            if (!success) break;
                        }

                        if (success)
                        {
                            Actor.cacheSucceessGyroCalibration = true;
                            HandleSuccess();
                        }
                        else _state = 4; // fail
                    }, () => _state = 4); // failed
                    // The timer is reset after the request has been sent.
                    currentProgressTime = 0;
                }
            }
        }
        
        public object Property => this;
        public void SaveProperty(){}

        public SmartsuitStudioActor Actor { get; set; }
        GameObject IHaveSerializedProperty.gameObject => gameObject;

        private void LateUpdate()
        {
            if (_state == 2)
                currentProgressTime += Time.deltaTime;
        }

        private async Task HandleSuccess()
        {
            var attempts = 6;
            // Polls every 500 ms for a nonzero FPS. Counting down from 6, the sixth zero check
            // sets state 4, after five waits, or about 2.5 seconds.
            while (Actor.FPS == 0)
            {
                attempts--;
                if (attempts == 0)
                {
                    _state = 4; //fail
                    return;
                }

                await Task.Delay(500);
            }

            // Waits a further 2 seconds after frames arrive before restarting.
            await Task.Delay(2000);
            Debug.Log("Restarting smartsuit so studio can get the new ids");
            Actor.OptimisticHardRestart();
            _state = 3;
        }
    }
}
