/*
 * A ScriptableObject asset holds the known remote devices and finds one by IP address.
 * JalvorixRemoteInstance is the serializable record of each device: its identity, connection
 * target, recording state and license flags.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Face.Shared
{
    [CreateAssetMenu(
        fileName = "JalvorixRemotes.Asset",
        menuName = "Studio/Sources/Face/Remotes",
        order = 10)]
    public class RemoteDeviceSource : StudioDataSource<JalvorixRemoteInstance>
    {
        /// <summary>
        /// Uses an exact string match and returns the first match, or the default when no entry has
        /// that IP.
        /// </summary>
        public JalvorixRemoteInstance GetByIP(string ip)
        {
            return Data.FirstOrDefault(x => x.IpAddress == ip);
        }
    }

    [Serializable]
    public class JalvorixRemoteInstance : IValuable
    {
        public string type;
        public int version;
        public string provider;
        /// <summary>
        /// IpAddress and LastPing are auto-properties, so Unity's serializer does not save them
        /// with the public fields.
        /// </summary>
        public string IpAddress { get; set; }
        public float LastPing { get; set; }

        public string faceId;

        public string deviceName;

        // which computer the remote is currently connected to
        public string connectedTo;

        // if the remote app is currently trying to connect to a Live instance, this will show which one
        public string requestedFrom;

        public string commandKey;

        public int commandPort;

        public bool recording;
        public float currentRecordingTime;

        public int numberOfLiveSuits;
        public bool commandApiOn;
        public bool commandApiLicense;
        public bool faceLicense;

        /// <summary>
        /// True only when connectedTo exactly equals this machine's name; a null or differently
        /// cased value gives false.
        /// </summary>
        public bool ConnectedToThisComputer => Environment.MachineName == connectedTo;
        public bool ConnectingToThisComputer => Environment.MachineName == requestedFrom;

        public override string ToString()
        {
            return $"{type} [{version}-{faceId}] by {provider} at {deviceName}";
        }

        /// <summary>
        /// Returns faceId as this instance's value, not the device name or the IP.
        /// </summary>
        public string AsValue()
        {
            return faceId;
        }
    }
}
