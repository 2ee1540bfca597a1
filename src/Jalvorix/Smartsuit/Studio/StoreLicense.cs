/*
 * Forwards license and time-log reads and writes to a persistor asset. Saves return false and
 * loads return null when no persistor is set, and Load also writes a log line on each call.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio.Data.Persisted;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "StoreLicense.Asset", menuName = "Studio/Stores/License")]
    public class StoreLicense : SourceStore
    {
        public SourcePersistorLicense persistor;
        public bool Save(string license, string userId)
        {
            return persistor ? persistor.Save(license, userId) : false;
        }

        public string Load(string userId)
        {
            Debug.Log("License -- LoadStored");
            return persistor ? persistor.Load(userId) : null;
        }
        public string LoadTimeLog()
        {
            return persistor ? persistor.LoadTimeLog() : null;
        }

        public bool SaveTimeLog(string log)
        {
            return persistor ? persistor.SaveTimeLog(log) : false;
        }

    }
}
