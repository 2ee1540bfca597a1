/*
 * Writes a formatted message to the Unity console at the configured severity. Each Log method
 * fills the {0} of _format with its argument, and LogInternal picks Debug.Log, LogWarning or
 * LogError from _level; a format of "Value: {0}" with LogBool(true) logs "Value: True".
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class LogBehaviour : MonoBehaviour
    {
        public enum LogLevel
        {
            NORMAL  = 0,
            WARNING = 10,
            ERROR   = 20,
        }

        public LogLevel _level;
#pragma warning disable 0414
        /// <summary>
        /// Defaults to the constant "{0}", which logs the argument unchanged.
        /// </summary>
        [SerializeField]
        private StringReference _format = new StringReference {
            useConstant = true,
            Value       = "{0}"
        };
#pragma warning restore 0414
    
        public void LogObject(object obj)
        {
            LogInternal(string.Format(_format, obj));
        }

        public void LogString(string msg)
        {
            LogInternal(string.Format(_format, msg));
        }

        public void LogBool(bool value)
        {
            LogInternal(string.Format( _format, value));
        }

        private void LogInternal(string value)
        {
            // _level defaults to NORMAL (0); a value outside the three named levels logs nothing,
            // because the switch has no default branch.
            switch (_level)
            {
                case LogLevel.WARNING:
                    Debug.LogWarning(value);
                    break;
                case LogLevel.NORMAL:
                    Debug.Log(value);
                    break;
                case LogLevel.ERROR:
                    Debug.LogError(value);
                    break;
            }
        }
    }

}
