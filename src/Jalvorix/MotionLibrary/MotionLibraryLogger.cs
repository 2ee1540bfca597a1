using System;
using System.Diagnostics;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Base of the library's loggers (LoggerInjectable); DummyLogger drops every report.
    /// </summary>
    internal abstract class MotionLibraryLogger
    {
        protected abstract void Report(Exception exception, StackTrace trace);

        protected abstract void Init();

        public abstract void Report(string result, CloudLogType type);

        public abstract void Report(Exception exception, bool generateStackTrace, CloudLogType type);
    }
}
