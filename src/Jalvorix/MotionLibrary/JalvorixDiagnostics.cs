/*
 * Walks the current call stack and returns true as soon as any frame's method text, as
 * MethodBase.ToString renders it, contains "System.Reflection".
 */
using System.Diagnostics;





namespace Jalvorix.MotionLibrary{
    
    internal class JalvorixDiagnostics {
        public static bool IsInvokedViaReflection()
        {
            StackTrace st = new StackTrace(true);
            StackFrame[] frames = st.GetFrames();
            foreach(StackFrame sf in frames)
            {
                if(sf.GetMethod().ToString().Contains("System.Reflection")) return true;
            }
            return false;
        }
    }
}
