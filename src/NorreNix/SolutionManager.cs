using System.IO;
using Jalvorix;
using UnityEngine;

namespace NorreNix
{
    /// <summary>
    /// Scene singleton of the studio's solution handling; holds where the USB hub logs are kept.
    /// </summary>
    public class SolutionManager : MonoBehaviour
    {
        public static SolutionManager I;

        /// <summary>
        /// The folder under persistent data that the hub log commands write to and open.
        /// </summary>
        public static string UsbLogsPath => CrossPlatform.PathPersistentData("logs", "usb");

        void Awake()
        {
            I = this;
            Directory.CreateDirectory(UsbLogsPath);
        }
    }
}
