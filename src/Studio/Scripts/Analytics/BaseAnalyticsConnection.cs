/*
 * Base analytics connection kept as a ScriptableObject asset. Every method, from Initialize
 * through Track, Flush and Dispose, is a virtual no-op, so this class sends nothing by itself and
 * subclasses override what they support.
 */
using UnityEngine;

namespace Studio.Scripts.Analytics
{
    public class BaseAnalyticsConnection : ScriptableObject
    {
        public virtual void Initialize()
        {
        }

        public virtual void OptIn()
        {
        }

        public virtual void OptOut()
        {
        }

        /// <summary>
        /// Unity also calls a ScriptableObject's Reset from the editor's Reset command, so an
        /// override runs then as well.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void SetUser(string userId)
        {
        }
        
        public virtual void SetUserEmail(string email)
        {
        }
        
        public virtual void SetGlobalEventData(string key, object data)
        {
        }

        public virtual void StartTimer(string eventName)
        {
        }

        public virtual void Track(string eventName, object data = null)
        {
        }

        public virtual void Flush()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
