/*
 * Request bodies that JsonUtility fills from JSON, with field names used as the keys; the
 * body-model variant adds a profile name and inline measurements.
 */
using System;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{

    [Serializable]
    public class JSonInputV1
    {
        /// <summary>
        /// Negative delays are clamped, so -2 becomes 0 and 4 stays 4.
        /// </summary>
        public float CountDownDelay
        {
            get
            {
                return Mathf.Max(0, countdown_delay);
            }
        }

        public string smartsuit = "";
        public float countdown_delay = 4;
        public string filename = "";

        public override string ToString()
        {
            return smartsuit + "," + countdown_delay + ", " + filename;
        }
    }

    [Serializable]
    public class JsonInputBodyModelV1 : JSonInputV1
    {
        public string profile;
        public JsonBody body;
    }
}
