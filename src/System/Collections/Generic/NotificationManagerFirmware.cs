/*
 * Publishes the most recently awakened instance in the static FW, and defines an empty LateUpdate.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace System.Collections.Generic
{
    public class NotificationManagerFirmware : NotificationManager
    {
        public static NotificationManagerFirmware FW;

        protected void LateUpdate()
        {
        }

        protected void Awake()
        {
            FW = this;
        }
    }
}
