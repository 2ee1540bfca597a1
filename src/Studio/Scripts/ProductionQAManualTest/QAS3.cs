/*
 * Collects per-sensor QA results from a suit over one or more snapshots, then writes them as a CSV
 * file in the temp folder and uploads it through a StudioAwsService found in the scene. Each Snap
 * call refreshes the identity fields of every sensor row and ORs the judge's failure flags into
 * what earlier snapshots recorded. SendQA builds the file with CreateQAFile, uploads it, and
 * deletes the local copy only when the upload succeeds. The sensorEvaluations list is the state
 * they share, and SendQA empties it after the upload attempt or when no upload service exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Extra;
using NorreNix;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Studio.Scripts.ProductionQAManualTest
{
    public class QAS3
    {
        /// <summary>
        /// One CSV row per sensor position: string fields are overwritten on each snap, the bool
        /// flags are sticky, and headingOffset keeps the largest value seen.
        /// </summary>
        class EvaluationData
        {
            public string studioVersion;

            public string hubSerialNumber;
            public string hubFirmwareVersion;
            public string hubBootloaderVersion;
            public string sensorSerialNumber;
            public string sensorFirmwareVersion;
            public string sensorBootloaderVersion;
            public string signature;
            public string calibrationId;

            public bool accelerationOverflow;
            public bool accelerationCalibrationFailed;
            public bool accelerationCalibrationFailedNegative;

            public bool gyroCalibrationFailed;
            public bool gyroOverflow;
            
            public bool magneticInterference;
            public bool magnetometerCalibrationFailed;
            
            /// <summary>
            /// Starts at 0 and only ever grows, so offsets that are all negative are recorded as 0
            /// (e.g. -3 then -5 leaves it at 0).
            /// </summary>
            public float headingOffset;
            public bool headingFailedMin;
            public bool headingFailedMax;
            
        }

        /// <summary>
        /// Rows are matched by position in actor.CurrentState.sensors, not by sensor address, so
        /// snapping another suit without clearing merges its sensors into the same rows.
        /// </summary>
        private List<EvaluationData> sensorEvaluations = new List<EvaluationData>();

        public bool HasRecords => sensorEvaluations.Count > 0;
        
        /// <summary>
        /// True only while PostObject is awaited.
        /// </summary>
        public bool Sending { get; private set; }

        public void ClearEvaluation()
        {
            sensorEvaluations.Clear();
        }

        public void Snap(Smartsuit actor, IJudgeSensors judge)
        {
            Debug.Log($"Snapping {actor.HubID}");
            
            // Expects SuitInfo.details to have at least as many entries as CurrentState.sensors,
            // because both are read with the same index.
            for (int i = 0; i < actor.CurrentState.sensors.Length; i++)
            {
                MCU sensor = actor.CurrentState.sensors[i];
                var sensorInfo = actor.SuitInfo.details[i];

                // Rows are added lazily and reused on later snaps, which is what lets flags build
                // up; if a later snap has fewer sensors, the extra rows stay.
                if (i >= sensorEvaluations.Count)
                {
                    sensorEvaluations.Add(new EvaluationData());
                }

                var data = sensorEvaluations[i];

                // "x8" gives eight zero-padded lowercase hex digits, e.g. 255 becomes "000000ff".
                data.calibrationId      = sensorInfo.calibrationID.ToString("x8");
                data.studioVersion      = SmartsuitStudioVersion.Version;
                data.hubSerialNumber    = actor.SerialNumber;
                data.hubFirmwareVersion = actor.FirmwareVersion;
                data.hubBootloaderVersion = actor.BootloaderVersion;
                data.sensorSerialNumber = sensorInfo.SerialNumber;
                data.sensorFirmwareVersion = sensorInfo.Firmware;
                data.sensorBootloaderVersion = sensorInfo.boot_version.ToVersion().ToString();
                data.signature          = sensorInfo.signature.ToString("x8");

                // The non-short-circuit | always queries the judge, and a flag set once stays set
                // until ClearEvaluation.
                data.accelerationOverflow = data.accelerationOverflow
                                            | judge.IsAccelerationOverflow(sensor.addr);

                data.accelerationCalibrationFailed = data.accelerationCalibrationFailed
                                                     | judge.IsAccelerationFailing(sensor.addr);

                data.accelerationCalibrationFailedNegative = data.accelerationCalibrationFailedNegative
                                                             | judge.IsAccelerationFailingNegative(sensor.addr);

                data.gyroOverflow = data.gyroOverflow
                                    | judge.IsGyroOverflow(sensor.addr);

                data.gyroCalibrationFailed = data.gyroCalibrationFailed
                                             | judge.IsGyroFailing(sensor.addr);

                data.magneticInterference = data.magneticInterference
                                            | judge.IsMagneticInterference(sensor.addr);
            
                data.magnetometerCalibrationFailed = data.magnetometerCalibrationFailed
                                                     | judge.IsMagnetometerFailing(sensor.addr);
            
                data.headingFailedMin = data.headingFailedMin 
                                        | judge.IsHeadingFailingMin(sensor.addr);

                data.headingFailedMax = data.headingFailedMax
                                        | judge.IsHeadingFailingMax(sensor.addr);
            
                
                // Keeps the worst (largest) heading offset across all snapshots.
                data.headingOffset = Mathf.Max(data.headingOffset, judge.GetHeadingOffset(sensor.addr));
            }
        }

        public async Task SendQA()
        {
            // When no service is in the scene, no file is written, but the records are still
            // cleared below.
            var s3 = UnityEngine.Object.FindObjectOfType<StudioAwsService>();

            if (s3)
            {
                Sending = true;
                
                // CreateQAFile reads sensorEvaluations[0], so there must be at least one record;
                // callers can check HasRecords first.
                var filepath = CreateQAFile();
                
                Debug.Log($"Uploading file from path {filepath}");

                var filename = CrossPlatform.Filename(filepath);
                
                var success = await s3.PostObject(filename, filepath);

                Sending = false;
                
                if (success)
                {
                    Debug.Log($"File uploaded!");
                    // The file is deleted only on success, so a failed upload leaves the CSV in
                    // the temp folder.
                    File.Delete(filepath);
                }
                else 
                    Debug.Log($"Failed to upload...");
            }
            
            // Runs whatever the upload result is, so the next Snap starts from fresh rows.
            ClearEvaluation();
        }

        string CreateQAFile()
        {
            StringBuilder sb = new StringBuilder();

            // The header has 19 columns whose order must match the row appends below.
            sb.Append("studio_version,");
            sb.Append("hub_serial_number,");
            sb.Append("hub_firmware_version,");
            sb.Append("hub_bootloader_version,");
            sb.Append("sensor_serial_number,");
            sb.Append("sensor_firmware_version,");
            sb.Append("sensor_bootloader_version,");
            sb.Append("calibration_id,");
            sb.Append("signature,");
            sb.Append("accelerometer_overflow,");
            sb.Append("accelerometer_calibration_fail,");
            sb.Append("accelerometer_calibration_fail_negative,");
            sb.Append("gyro_overflow,");
            sb.Append("gyro_calibration_fail,");
            sb.Append("magnetometer_interference,");
            sb.Append("magnetometer_calibration_fail,");
            sb.Append("heading_offset,");
            sb.Append("heading_fail_min,");
            sb.Append("heading_fail_max");
            sb.Append("\n");
            
            foreach (var data in sensorEvaluations)
            {
                sb.Append(data.studioVersion).Append(",");
                sb.Append(data.hubSerialNumber).Append(",");
                sb.Append(data.hubFirmwareVersion).Append(",");
                sb.Append(data.hubBootloaderVersion).Append(",");
                sb.Append(data.sensorSerialNumber).Append(",");
                sb.Append(data.sensorFirmwareVersion).Append(",");
                sb.Append(data.sensorBootloaderVersion).Append(",");
                sb.Append(data.calibrationId).Append(",");
                sb.Append(data.signature).Append(",");

                // Booleans are written as 1 or 0.
                sb.Append(data.accelerationOverflow.ToInt()).Append(",");
                sb.Append(data.accelerationCalibrationFailed.ToInt()).Append(",");
                sb.Append(data.accelerationCalibrationFailedNegative.ToInt()).Append(",");

                sb.Append(data.gyroOverflow.ToInt()).Append(",");
                sb.Append(data.gyroCalibrationFailed.ToInt()).Append(",");

                sb.Append(data.magneticInterference.ToInt()).Append(",");
                sb.Append(data.magnetometerCalibrationFailed.ToInt()).Append(",");
                
                // Invariant culture keeps '.' as the decimal mark, so a culture's ',' cannot split
                // the value into two columns.
                sb.Append(data.headingOffset.ToString(CultureInfo.InvariantCulture)).Append(",");
                sb.Append(data.headingFailedMin.ToInt()).Append(",");
                sb.Append(data.headingFailedMax.ToInt());
                
                sb.Append("\n");
            }
            
            // Drops the final "\n" of the last row, so the file has no trailing newline.
            sb.Length--;

            // Uses local time, with dashes in place of separators that are not allowed in file
            // names.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            string uuid = Guid.NewGuid().ToString();
            string machine = System.Environment.MachineName;

            // Combines time, machine name, the first row's hub serial and a random GUID, so two
            // uploads in the same second get different names.
            string fileName = $"{timestamp}_{machine}_{sensorEvaluations[0].hubSerialNumber}_{uuid}.csv";
            
            string path = CrossPlatform.PathTemp(fileName);
            File.WriteAllText(path, sb.ToString());
            
            return path;
        }
        
    }
    
    static class QAS3Extensions
    {
        /// <summary>
        /// Maps true to 1 and false to 0 for the CSV flag columns.
        /// </summary>
        public static int ToInt(this bool value)
        {
            return value ? 1 : 0;
        }
    }
}
