/*
 * Gives every logging hook of MotionLibraryLogger shown here an empty body, so initialisation and
 * every report, with or without an exception or stack trace, are discarded.
 */
using System;
using System.Diagnostics;

namespace Jalvorix.MotionLibrary
{
    [LoggerInjectable(false)]
    internal class DummyLogger : MotionLibraryLogger
    {
        protected override void Report(Exception exception, StackTrace trace)
        {
        }

        protected override void Init()
        {

        }

        public override void Report(string result, CloudLogType type)
        {
            
        }

        public override void Report(Exception exception, bool generateStackTrace, CloudLogType type)
        {
            
        }
    }
}
