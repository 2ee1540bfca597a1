/*
 * Draws an on-screen debug panel for one linked suit and works out per-sensor fault flags while
 * drawing it. The panel has a header with the suit's name, address, frame rate and mode, rows of
 * buttons that call commands on `actor`, and a table with one row per sensor. OnGUI resets and
 * then recomputes seven flag dictionaries keyed by sensor address as it draws each row, and the
 * `Is...` query methods read those dictionaries back, so their answers come from the most recent
 * OnGUI pass. Update uses static counters to give each visible instance a vertical slot, so
 * several panels stack instead of overlapping. Heading questions are passed on to another
 * `IJudgeSensorHeading` component on the same GameObject.
 */
using System;
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.ProductionQAManualTest;
using Jalvorix.Smartsuit.Extra;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Extra
{
    /// <summary>
    /// Implements both judge interfaces. The sensor checks are computed here, while heading answers
    /// come from a sibling component through `HeadingJudge`.
    /// </summary>
    public class SmartsuitDiagnostics : SmartsuitLinked<Smartsuit>, IJudgeSensors, IJudgeSensorHeading
    {
        /// <summary>
        /// Used only by the QA button row; its `HasRecords` and `Sending` decide which of those
        /// buttons are usable and whether "Saving..." is shown.
        /// </summary>
        private QAS3 _qa = new QAS3();

        protected override bool OnlyOne { get; } = true;
        /// <summary>
        /// `frame` and `number` are static, so every instance shares them and they act as a
        /// per-frame slot counter; `mynumber` is this instance's slot from the last Update.
        /// </summary>
        private static int frame;
        private static int number;
        private int mynumber;
        public bool gui = true;
        /// <summary>
        /// Fault flags keyed by sensor address. OnGUI adds entries the first time it sees an
        /// address and never removes them; a query for an unseen address returns false.
        /// </summary>
        private Dictionary<byte, bool> gyroFailing = new Dictionary<byte, bool>();
        private Dictionary<byte, bool> gyroOverflow = new Dictionary<byte, bool>();
        private Dictionary<byte, bool> magnetometerFailing = new Dictionary<byte, bool>();
        private Dictionary<byte, bool> magneticInterference = new Dictionary<byte, bool>();
        private Dictionary<byte, bool> accelerationFailing = new Dictionary<byte, bool>();
        private Dictionary<byte, bool> accelerationFailingNegative = new Dictionary<byte, bool>();
        private Dictionary<byte, bool> accelerationOverflow = new Dictionary<byte, bool>();
        /// <summary>
        /// Smoothed values used only for the underline bars. They are indexed by the sensor's row
        /// position `i`, not by its address.
        /// </summary>
        private Vector3[] gyros = new Vector3[40];
        private Vector3[] mags = new Vector3[40];
        private Vector3[] accls = new Vector3[40];
        /// <summary>
        /// Shared by all instances and created once by whichever Start runs first: a single
        /// near-white pixel with 0.8 alpha.
        /// </summary>
        static Texture2D white;
        public KeyCode toggleKey;
        /// <summary>
        /// Looked up again on every access. `this` is excluded because this class also implements
        /// the interface; the result is null when no other such component exists.
        /// </summary>
        private IJudgeSensorHeading HeadingJudge =>
            GetComponents<IJudgeSensorHeading>().FirstOrDefault(c => c != this);

        private void Start()
        {
            if (!white)
            {
                white = new Texture2D(1, 1);
                white.SetPixel(0, 0, new Color(1, 1, 1, 0.8f));
            }
        }

        private void Update()
        {
            // The first instance to run Update in a new frame sets the shared counter back to 0.
            if (frame < Time.frameCount)
            {
                number = 0;
                frame = Time.frameCount;
            } ;
            if (Input.GetKeyDown(toggleKey))
            {
                gui = !gui;
            }

            // Only visible panels take a slot, so hidden ones leave no gaps. For example, three
            // visible instances get slots 0, 1 and 2 and draw at y 150, 350 and 550. Which panel
            // gets which slot depends on Update order.
            if (gui)
            {
                mynumber = number;
                number++;
            } ;
            if (HeadingJudge != null)
            {
                _ = HeadingJudge.enabled;
            }
        }

        /// <summary>
        /// Clears NaN entries from the smoothing arrays. `Vector3.Lerp` from a NaN start stays NaN,
        /// so such an entry would never recover on its own.
        /// </summary>
        public override void LinkEnabled()
        {
            checkValues(ref gyros);
            checkValues(ref mags);
            checkValues(ref accls);
        }

        private static void checkValues(ref Vector3[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (float.IsNaN(values[i].x) || float.IsNaN(values[i].y) || float.IsNaN(values[i].z))
                    values[i] = Vector3.zero;
            }
        }

        static void GuiBiasUnderLine(float value)
        {
            var rect = GUILayoutUtility.GetLastRect();
            GUI.DrawTexture(new Rect(rect.x + rect.width / 2, rect.y + 15, rect.width / 2 * value, 1), white);
        }

        void OnGUI()
        {
            // Draws nothing while the panel is toggled off or the suit reports no sensors. In that
            // case the flag dictionaries keep whatever values the last drawn pass left.
            if (!gui || currentState.Size == 0)
            {
                return;
            }

            // The checks below that colour cells and set fault flags run only when this is true,
            // which means neither fused data nor the body model is active. In any other mode every
            // flag stays false after the per-row reset.
            bool supressErrors = !currentState.isUsingFuseData && !currentState.isRunningBodyModel;
            var skin = GUI.skin;
            skin.label.alignment = TextAnchor.MiddleLeft;
            GUI.skin = skin;
            int labelWidth = 50;
            int screenY = 150 + 200 * mynumber;
            // With `labelWidth` 50: 16*50 + 64 + 68 = 932 px, centred horizontally on the screen.
            int totalWidth = 16 * labelWidth + 4 * 16 + 68;
            int screenX = Screen.width / 2 - totalWidth / 2;

            // The header text is red when the suit's address counts as a broadcast address, and
            // green otherwise.
            GUI.color = SmartsuitReceiver.IsBroadCast(actor.IpAddress()) ? Color.red : Color.green;
            GUI.Label(new Rect(screenX, screenY, 300, 25),
                currentState.name + " @" + actor.IpAddress() + " " +
                ((SensorReceiver)actor).FPS + "fps " +
                (currentState.isRunningBodyModel ? "BODY" : "NOBO") + "-" +
                (currentState.isUsingFuseData ? "FUSED" : "RAW"));
            GUI.color = Color.white;

            int x = 7;

            // The button area is the 632 px to the right of the 300 px header label, split into
            // `x` = 7 columns of 632/7 = 90 px each (integer division).
            int buttonsWidth = totalWidth - 300;
            
            // Each button pre-increments `ind`, so the first button drawn lands in column -1, one
            // column to the left of the button area. With command buttons available, Reset takes
            // column -1, Kalman0 through nobody take 0 to 4, tglCtrl 5 and version 6. Without
            // them, tglCtrl takes -1 and version 0.
            int ind = -2;
            if (actor.CanSendCommand())
            {
                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "Reset"))
                {
                    actor.HardRestart();
                }

                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "Kalman0"))
                {
                    actor.Restart();
                }


                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "Raw"))
                {
                    actor.RequestRawData();
                }

                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "Fused"))
                {
                    actor.RequestFusedData();
                }

                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "Body"))
                {
                    actor.RequestBodyData();
                }

                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "nobody"))
                {
                    actor.RequestNoBodyData();
                }
            }

            if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "tglCtrl"))
            {
                actor.ToggleControl();
            }

            if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * ++ind, screenY, buttonsWidth / x, 20), "version"))
            {
                // Swaps this panel for a `SensorDiagnostics` component if one is found: that one
                // is enabled and this one disabled. Nothing changes if none is found.
                var pulse = this.GetComponentPerformance<SensorDiagnostics>();
                if (pulse)
                {
                    pulse.enabled = true;
                    enabled = false;
                }
            }


            // `j` is the left edge of the button area. The second row, at y+20, uses fixed columns
            // 0 to 4 and is drawn whether or not the suit can take commands.
            var j = screenX + totalWidth - buttonsWidth;
            var k = buttonsWidth / x;

            if (GUI.Button(new Rect(j + 0, screenY + 20, buttonsWidth / x, 20), "100fps"))
            {
                actor.SetFPS(FrameRateValue.FPS_100);
            }

            if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x, screenY + 20, buttonsWidth / x, 20), "200fps"))
            {
                actor.SetFPS(FrameRateValue.FPS_200);
            }

            if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * 2, screenY + 20, buttonsWidth / x, 20), "Set 2G"))
            {
                actor.SetAcceleration2G();
            }

            if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * 3, screenY + 20, buttonsWidth / x, 20), "Set 8G"))
            {
                actor.SetAcceleration8G();
            }

            if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * 4, screenY + 20, buttonsWidth / x, 20), "Set 16G"))
            {
                actor.SetAcceleration16G();
            }

            // The QA row, at y+40, is shown only when a heading judge exists and is enabled.
            if (HeadingJudge != null && HeadingJudge.enabled)
            {
                // Greying out Clear and Save without records is also backed by the `&&
                // _qa.HasRecords` check on each click.
                if (!_qa.HasRecords)
                {
                    GUI.enabled = false;
                }

                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * 0, screenY + 40, buttonsWidth / x, 20), "QA Clear (1)") &&
                    _qa.HasRecords)
                {
                    _qa.ClearEvaluation();
                }

                // Turned back on so Record stays clickable even when there are no records yet.
                GUI.enabled = true;

                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * 1, screenY + 40, buttonsWidth / x, 20), "QA Record (2)"))
                {
                    Debug.Log($"Will snap with : {gameObject.GetInstanceID()} {Time.time}");
                    _qa.Snap(actor, this);
                }

                if (!_qa.HasRecords)
                {
                    GUI.enabled = false;
                }

                if (GUI.Button(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * 2, screenY + 40, buttonsWidth / x, 20), "QA Save (3)") &&
                    _qa.HasRecords)
                {
                    _qa.SendQA();
                }

                if (_qa.Sending)
                {
                    GUI.Label(new Rect(screenX + totalWidth - buttonsWidth + buttonsWidth / x * 3, screenY + 40, buttonsWidth / x, 20),
                        "Saving...");
                }

                // Restored so later drawing, including the sensor table, is not left disabled.
                GUI.enabled = true;
            }


            // Column header row at y+61. The first four columns are 16 px wide and show single
            // bytes as hex.
            GUILayout.BeginArea(new Rect(screenX, screenY + 45 + 16, totalWidth, 16));
            GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));
            GUILayout.Label("id", GUILayout.Width(16));
            GUILayout.Label("ias", GUILayout.Width(16));
            GUILayout.Label("beh", GUILayout.Width(16));
            GUILayout.Label("cmd", GUILayout.Width(16));
            GUILayout.Label("acc.x", GUILayout.Width(labelWidth));
            GUILayout.Label("acc.y", GUILayout.Width(labelWidth));
            GUILayout.Label("acc.z", GUILayout.Width(labelWidth));
            GUILayout.Label("quat.w", GUILayout.Width(labelWidth));
            GUILayout.Label("quat.x", GUILayout.Width(labelWidth));
            GUILayout.Label("quat.y", GUILayout.Width(labelWidth));
            GUILayout.Label("quat.z", GUILayout.Width(labelWidth));
            GUILayout.Label("mag.x", GUILayout.Width(labelWidth));
            GUILayout.Label("mag.y", GUILayout.Width(labelWidth));
            GUILayout.Label("mag.z", GUILayout.Width(labelWidth));
            GUILayout.Label("gyro.x", GUILayout.Width(labelWidth));
            GUILayout.Label("gyro.y", GUILayout.Width(labelWidth));
            GUILayout.Label("gyro.z", GUILayout.Width(labelWidth));
            GUILayout.Label("time", GUILayout.Width(labelWidth));
            GUILayout.Label("FW", GUILayout.Width(labelWidth));

            GUILayout.EndHorizontal();
            GUILayout.EndArea();
            // Numbers in the table are right-aligned. GUI.skin is shared, so the alignment is set
            // back to MiddleLeft after the loop.
            skin.label.alignment = TextAnchor.MiddleRight;
            GUI.skin = skin;
            for (int i = 0; i < currentState.sensors.Length; i++)
            {
                // All seven dictionaries get entries together, so checking only `gyroFailing` is
                // enough to know whether this address has been added.
                if (!gyroFailing.ContainsKey(currentState.sensors[i].addr))
                {
                    gyroFailing.Add(currentState.sensors[i].addr, false);
                    gyroOverflow.Add(currentState.sensors[i].addr, false);
                    magnetometerFailing.Add(currentState.sensors[i].addr, false);
                    magneticInterference.Add(currentState.sensors[i].addr, false);
                    accelerationFailing.Add(currentState.sensors[i].addr, false);
                    accelerationFailingNegative.Add(currentState.sensors[i].addr, false);
                    accelerationOverflow.Add(currentState.sensors[i].addr, false);
                }

                // Each pass starts from false, so a flag reports only what this pass found.
                gyroFailing[currentState.sensors[i].addr] = false;
                gyroOverflow[currentState.sensors[i].addr] = false;
                magnetometerFailing[currentState.sensors[i].addr] = false;
                magneticInterference[currentState.sensors[i].addr] = false;
                accelerationFailing[currentState.sensors[i].addr] = false;
                accelerationFailingNegative[currentState.sensors[i].addr] = false;
                accelerationOverflow[currentState.sensors[i].addr] = false;

                var sensorInterference = currentState.sensors[i].MagneticInterference;
                var trust = currentState.sensors[i].Local_settings_trust;

                // This colour applies to the four byte columns: red for magnetic interference,
                // green for trusted local settings, white for neither.
                if (sensorInterference)
                {
                    GUI.color = Color.red;
                }
                else if (trust)
                {
                    GUI.color = Color.green;
                }
                else
                {
                    GUI.color = Color.white;
                }

                // Row `i` sits at screenY + 45 + 16*(2+i) + 4, so row 0 is at screenY+81 and each
                // further row is 16 px lower.
                GUILayout.BeginArea(new Rect(screenX, screenY + 45 + 16 * (2 + i) + 4, totalWidth, 16));
                GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));

                // Each vector moves toward the live reading by `Time.deltaTime` per frame, about
                // 1.7% at 60 fps, and is then clamped to length 1 so a bar never goes past half a
                // cell. The gyro is scaled by 200 first, so a reading of 0.002 gives 0.4.
                gyros[i] = Vector3.ClampMagnitude(Vector3.Lerp(gyros[i], currentState.sensors[i].gyro * 200, Time.deltaTime), 1);
                mags[i] = Vector3.ClampMagnitude(Vector3.Lerp(mags[i], currentState.sensors[i].magnetometer, Time.deltaTime), 1);
                accls[i] = Vector3.ClampMagnitude(Vector3.Lerp(accls[i], currentState.sensors[i].acceleration, Time.deltaTime), 1);

                // A one-byte array makes `BitConverter.ToString` return exactly two hex digits,
                // such as "0A".
                GUILayout.Label(BitConverter.ToString(new[] { currentState.sensors[i].addr }), GUILayout.Width(16));
                GUILayout.Label(BitConverter.ToString(new[] { currentState.sensors[i].isAnotherSensorConnected }), GUILayout.Width(16));
                GUILayout.Label(BitConverter.ToString(new[] { currentState.sensors[i].behavior }), GUILayout.Width(16));
                GUILayout.Label(BitConverter.ToString(new[] { currentState.sensors[i].command }), GUILayout.Width(16));
                // accelerometer
                GUI.color = Color.white;
                // This is how far the acceleration's length is from 1. A length of 1.05 gives
                // 0.05, which is above 0.04, so the cell turns magenta and the failing flag is
                // set. A length of 0.97 gives -0.03, which is below -0.02, so the cell turns light
                // pink and the negative flag is set. An overflow is checked first and takes
                // priority over both.
                var accelBias = currentState.sensors[i].acceleration.magnitude - 1;
                if (supressErrors)
                {
                    if (currentState.sensors[i].AccelOverflow)
                    {
                        GUI.color = Color.red;
                        accelerationOverflow[currentState.sensors[i].addr] = true;
                    }
                    else if (accelBias > 0.04f)
                    {
                        GUI.color = Color.magenta;
                        accelerationFailing[currentState.sensors[i].addr] = true;
                    }
                    else if (accelBias < -0.02f)
                    {
                        GUI.color = new Color(1f, 0.5f, 1f, 1f);
                        accelerationFailingNegative[currentState.sensors[i].addr] = true;
                    }
                }

                GUILayout.Label(currentState.sensors[i].acceleration.x.ToString("0.00000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(accls[i].x);
                GUILayout.Label(currentState.sensors[i].acceleration.y.ToString("0.00000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(accls[i].y);
                GUILayout.Label(currentState.sensors[i].acceleration.z.ToString("0.00000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(accls[i].z);

                // quaternion
                if (currentState.sensors[i].Lost)
                {
                    GUI.color = Color.red;
                }
                else
                {
                    GUI.color = Color.white;
                }

                GUILayout.Label(currentState.sensors[i].quaternion.w.ToString("0.00000"), GUILayout.Width(labelWidth));
                GUILayout.Label(currentState.sensors[i].quaternion.x.ToString("0.00000"), GUILayout.Width(labelWidth));
                GUILayout.Label(currentState.sensors[i].quaternion.y.ToString("0.00000"), GUILayout.Width(labelWidth));
                GUILayout.Label(currentState.sensors[i].quaternion.z.ToString("0.00000"), GUILayout.Width(labelWidth));

                // magnetometer
                if (supressErrors)
                {
                    if (currentState.sensors[i].MagneticInterference)
                    {
                        GUI.color = Color.red;
                        magneticInterference[currentState.sensors[i].addr] = true;
                    }
                    else if (Mathf.Abs(currentState.sensors[i].magnetometer.magnitude - 0.475f) > 0.035f && currentState.sensors[i].magnetometer.x < 10)
                    {
                        GUI.color = Color.yellow;
                        magnetometerFailing[currentState.sensors[i].addr] = true;
                    }
                    else
                    {
                        GUI.color = Color.white;
                    }
                }
                GUILayout.Label(currentState.sensors[i].magnetometer.x.ToString("0.00000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(mags[i].x);
                GUILayout.Label(currentState.sensors[i].magnetometer.y.ToString("0.00000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(mags[i].y);
                GUILayout.Label(currentState.sensors[i].magnetometer.z.ToString("0.00000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(mags[i].z);

                // gyro
                if (supressErrors)
                {
                    if (currentState.sensors[i].GyroOverflow)
                    {
                        GUI.color = Color.red;
                        gyroOverflow[currentState.sensors[i].addr] = true;
                    }
                    else if (currentState.sensors[i].gyro.magnitude > 0.01f)
                    {
                        GUI.color = Color.cyan;
                        gyroFailing[currentState.sensors[i].addr] = true;
                    }
                    else
                    {
                        GUI.color = Color.white;
                    }
                }

                GUILayout.Label(currentState.sensors[i].gyro.x.ToString("0.0000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(gyros[i].x);
                GUILayout.Label(currentState.sensors[i].gyro.y.ToString("0.0000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(gyros[i].y);
                GUILayout.Label(currentState.sensors[i].gyro.z.ToString("0.0000"), GUILayout.Width(labelWidth));
                GuiBiasUnderLine(gyros[i].z);

                // time
                GUI.color = Color.white;

                GUILayout.Label(currentState.sensors[i].microseconds.ToString(), GUILayout.Width(labelWidth));
                // Firmware is matched to the sensor by row position in `SuitInfo.details`. "---"
                // is shown when there are fewer detail entries than sensors.
                if (actor.SuitInfo.details.Length > i)
                {
                    GUILayout.Label(actor.SuitInfo.details[i].Firmware, GUILayout.Width(labelWidth));
                }
                else
                {
                    GUILayout.Label("---", GUILayout.Width(labelWidth));
                }


                GUILayout.EndHorizontal();
                GUILayout.EndArea();

            }

            skin.label.alignment = TextAnchor.MiddleLeft;
            GUI.skin = skin;

        }

        /// <summary>
        /// This and the following flag queries return false for addresses OnGUI has not seen yet.
        /// Otherwise they return the value from the last pass that was drawn.
        /// </summary>
        public bool IsAccelerationFailing(byte sensorAddr)
        {
            return accelerationFailing.ContainsKey(sensorAddr) && accelerationFailing[sensorAddr];
        }

        public bool IsAccelerationFailingNegative(byte sensorAddr)
        {
            return accelerationFailingNegative.ContainsKey(sensorAddr) && accelerationFailingNegative[sensorAddr];
        }

        public bool IsAccelerationOverflow(byte sensorAddr)
        {
            return accelerationOverflow.ContainsKey(sensorAddr) && accelerationOverflow[sensorAddr];
        }

        public bool IsGyroFailing(byte sensorAddr)
        {
            return gyroFailing.ContainsKey(sensorAddr) && gyroFailing[sensorAddr];
        }


        public bool IsGyroOverflow(byte sensorAddr)
        {
            return gyroOverflow.ContainsKey(sensorAddr) && gyroOverflow[sensorAddr];
        }

        public bool IsMagneticInterference(byte sensorAddr)
        {
            return magneticInterference.ContainsKey(sensorAddr) && magneticInterference[sensorAddr];
        }

        public bool IsMagnetometerFailing(byte sensorAddr)
        {
            return magnetometerFailing.ContainsKey(sensorAddr) && magnetometerFailing[sensorAddr];
        }

        /// <summary>
        /// This and the other two heading queries forward to the sibling heading judge with the
        /// same address.
        /// </summary>
        public bool IsHeadingFailingMin(byte sensorAddr)
        {
            return HeadingJudge.IsHeadingFailingMin(sensorAddr);
        }

        public bool IsHeadingFailingMax(byte sensorAddr)
        {
            return HeadingJudge.IsHeadingFailingMax(sensorAddr);
        }

        public float GetHeadingOffset(byte sensorAddr)
        {
            return HeadingJudge.GetHeadingOffset(sensorAddr);
        }

        /// <summary>
        /// Routes the interface's `enabled` to this component's own enabled state. The QA row and
        /// the version button's swap both depend on that state.
        /// </summary>
        bool IJudgeSensorHeading.enabled
        {
            get => base.enabled;
            set => base.enabled = value;
        }
    }
}
