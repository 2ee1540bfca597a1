/*
 * Builds a single-try gyro bias calibration request for a version 2 hub. The payload is the bytes
 * BitConverter gives for the command's uint value. Any response bytes are parsed into a Frame,
 * which is passed to onResponse.
 */
using System;
using System.Diagnostics;
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace  Jalvorix.Smartsuit.Networking
{
    internal class GyroBiasCalibrationRequest : Version2SuitRequest<Frame>
    {
        /// <summary>
        /// MaxTries is 1, so a missing reply within the Timeout of 10 is not retried.
        /// </summary>
        protected override int MaxTries { get; } = 1;
        public override float Timeout { get; } = 10;

        public override string MultiCastGroup { get; } = "235.0.0.1";
        public GyroBiasCalibrationRequest(ISmartsuit actor, Action<Frame> onResponse, Action onFail) : base(actor, onResponse, onFail)
        {
        }

        public GyroBiasCalibrationRequest()
        {
        }

        protected override void Process(byte[] data)
        {
            Debug.Log("GyroBiasCalibrationRequest!" + data.Length);
            onResponse?.Invoke(StudioUtils.ParseFrame(data));
        }

        protected override byte[] GetBytesToSend_internal()
        {
            // Hubs whose HubVersion is not 2 get an empty payload instead of the command bytes.
            if (actor.HubVersion != 2) return new byte[0];
            return BitConverter.GetBytes((uint)GetV2Command());
        }

        public override Frame CreateValue(byte[] data)
        {
            return StudioUtils.ParseFrame(data);
        }

        public override object GetInput()
        {
            return null;
        }

        protected override SmartsuitCommand2MSG GetV2Command()
        {
            return SmartsuitCommand2MSG.GYRO_BIAS_CALIBRATION;
        }
    }
}
