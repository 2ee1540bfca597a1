/*
 * Scriptable store that forwards the user session, its teams and the device id to a persistor.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    [CreateAssetMenu(fileName = "StoreUserSession.Asset", menuName = "Studio/Stores/User Session")]
    public class StoreUserSession : SourceStore
    {
        public SourcePersistorUserSession persistor;

        public bool Save(UserSession session, List<RmpTeam> teams)
        {
            Debug.Log("Persisting User Session");
            // The null-conditional call gives false here, or null in the loaders, when no
            // persistor is set.
            return persistor?.Save(session, teams) ?? false;
        }

        public System.Tuple<UserSession, List<RmpTeam>> Load()
        {
            // Null when no persistor is assigned; otherwise the persistor's session and teams in
            // one tuple.
            return persistor?.Load();
        }

        public bool SaveDeviceId(string deviceId)
        {
            return persistor?.SaveDeviceId(deviceId) ?? false;
        }

        public string LoadDeviceId()
        {
            return persistor?.LoadDeviceId();
        }
    }
}
