/*
 * Draws an on-screen table for the linked actor, toggled by a key: the hub firmware, then each
 * sensor's serial number, firmware, calibration ID, boot version, signature and calibration date.
 * Several instances can show at once. In Update, the static frame and number fields hand each
 * visible instance a slot per frame, and OnGUI stacks the tables 200 pixels apart by that slot. A
 * button switches to the raw-data view by enabling an IJudgeSensors component on the same object
 * and disabling this one.
 */
using UnityEngine;
using Jalvorix;
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Extra;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio {
    public class SensorDiagnostics : SmartsuitLinked<SmartsuitStudioActor> {

        public bool gui = true;
        string ip;

        public KeyCode toggleKey;
        /// <summary>
        /// Shared by all instances: frame marks the frame in which the slot counter was last reset,
        /// and number is the next free slot.
        /// </summary>
        static int frame;
        static int number;
        int mynumber;
        void Update() {
            // The toggle key is ignored while KeyState.KeyEdit is set.
            if (!KeyState.KeyEdit && Input.GetKeyDown(toggleKey)) {
                gui = !gui;
            }

            // The first instance updated in a new frame resets the counter, so slots restart at 0
            // every frame; instances hidden this frame take no slot and keep their last one.
            if (frame < Time.frameCount) {
                number = 0;
                frame = Time.frameCount;
            }

            if (gui) {
                mynumber = number;
                number++;
            }
        }

        protected Texture2D MakeTex(int width, int height, Color col) {
            Color[] pix = new Color[width * height];

            for (int i = 0; i < pix.Length; i++) {
                pix[i] = col;
            }

            Texture2D result = new Texture2D(width, height);
            result.SetPixels(pix);
            result.Apply();

            return result;
        }


        void OnGUI() {
            if (!gui) {
                return;
            }

            // Nothing is drawn until the linked state reports at least one sensor.
            if (currentState.Size == 0) {
                return;
            }

            // Example: the instance in slot 1 starts at y 350. The columns add up to 910 pixels,
            // so on a 1920-wide screen x is 505 and the table is centred.
            int y = 150 + 200 * mynumber;
            int width = 40;
            int width2 = 80;
            int width3 = 80;
            int sn_width = 300;

            int t = 250;

            int total = width + width2 + width3 * 3 + sn_width + t;

            int x = Screen.width / 2 - total / 2;

            // A full-screen empty box is drawn behind the table.
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");

            //Hub Firmware version
            GUILayout.BeginArea(new Rect(x, y + 16, total, 16));
            GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));
            GUILayout.Label("Hub firmware:" + actor.SuitIds.firmware.ToVersion());
            if (GUILayout.Button("Show Raw Data")) {
                IJudgeSensors j = this.GetComponentPerformance<IJudgeSensors>();
                if (j != null) {
                    j.enabled = true;
                    this.enabled = false;
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(x, y + 25 + 16, total, 16));
            GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));
            GUILayout.Label("#", GUILayout.Width(width));
            GUILayout.Label("serial number", GUILayout.Width(sn_width));
            GUILayout.Label("firmware", GUILayout.Width(width2));
            GUILayout.Label("calibration", GUILayout.Width(width3));
            GUILayout.Label("boot_version", GUILayout.Width(width3));
            GUILayout.Label("signature", GUILayout.Width(width3));
            GUILayout.Label("cal.date");
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            for (int s = 0; s < actor.SuitInfo.details.Length; s++) {
                SmartsuitSensorInfo v = actor.SuitInfo.details[s];

                // Two-digit index, so sensor 3 shows as "03".
                string snumber = s.ToString("00");

                // Rows are 16 pixels apart below the header; sensor 0's row starts at y + 61.
                GUILayout.BeginArea(new Rect(x, y + 25 + 16 * (2 + s) + 4, total, 16));
                GUILayout.BeginHorizontal(GUILayout.MaxHeight(16));
                GUILayout.Label(snumber, GUILayout.Width(width));
                GUILayout.Label(v.SerialNumber, GUILayout.Width(sn_width));
                GUILayout.Label(v.Firmware, GUILayout.Width(width2));
                // Calibration ID and signature are shown as eight lowercase hex digits.
                GUILayout.Label(v.calibrationID.ToString("x8"), GUILayout.Width(width3));
                GUILayout.Label(v.boot_version.ToVersion().ToString(), GUILayout.Width(width3));
                GUILayout.Label(v.signature.ToString("x8"), GUILayout.Width(width3));
                // The epoch field is read as seconds since 1970 UTC and shown in local time.
                GUILayout.Label("" + JavaTimeStampToDateTime(v.epoch));
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
        }

        /// <summary>
        /// Adds the seconds to the Unix epoch in UTC and then converts to the machine's local time
        /// zone; for example, 86400 gives exactly one day after the epoch before conversion.
        /// </summary>
        public static DateTime JavaTimeStampToDateTime(uint javaTimeStamp) {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dateTime = dateTime.AddSeconds(javaTimeStamp).ToLocalTime();
            return dateTime;
        }

        public bool IsAccelerationFailing() {
            return false;
        }

        public bool IsGyroFailing() {
            return false;
        }

        public bool IsMagnetometerFailing() {
            if (GetMagneticOffset() > 4) {
                return true;
            }
            return false;
        }

        public float GetMagneticOffset() {
            return 3;
        }
    }
}
