/*
 * Defines the library's exception types: a Unity exception whose message starts with a caller's
 * type name or a given prefix, a native-error exception that reports a supplied stack trace, and a
 * plain logging exception.
 */
namespace Jalvorix.MotionLibrary
{
    using System;
    using UnityEngine;

    internal class MotionLibraryException : UnityException
    {
        /// <summary>
        /// The message becomes the caller's full type name, a space, then the text, so caller must
        /// not be null.
        /// </summary>
        public MotionLibraryException(object caller, string message) : base(
            $"{caller.GetType().FullName} {message}")
        {
        }

        public MotionLibraryException(string prefix, string message) : base($"{prefix} {message}")
        {
        }
        
        /// <summary>
        /// The supplied trace is appended to the message after a newline; it does not replace the
        /// exception's own trace.
        /// </summary>
        public MotionLibraryException(object caller, string message, string stackTrace) : base(
            $"{caller.GetType().FullName} {message}\n{stackTrace}")
        {
        }
    }


    internal class MotionLibraryNativeException : Exception
    {
        private string mlStackTrace;

        public MotionLibraryNativeException(string message, string stackTrace) : base(message)
        {
            mlStackTrace = stackTrace;
        }

        /// <summary>
        /// Returns the string passed to the constructor in place of the runtime-captured trace.
        /// </summary>
        public override string StackTrace => mlStackTrace;
    }

    internal class MotionLibraryLogException : Exception
    {
        public MotionLibraryLogException(string message) : base(message)
        {
        }
    }
}
