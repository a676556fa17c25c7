namespace Dradatix.Core.Util
{
    using System.Diagnostics;

    /// <summary>
    /// Writes the library's trace to the System.Diagnostics trace listeners. The switch
    /// "Dradatix.Core" (system.diagnostics/switches in the config file) picks the levels written;
    /// it is Off by default.
    /// </summary>
    public static class Logger
    {
        private static readonly TraceSwitch traceSwitch = new TraceSwitch("Dradatix.Core", "Dradatix.Core trace");

        public static readonly TraceLevel TraceError = TraceLevel.Error;
        public static readonly TraceLevel TraceWarning = TraceLevel.Warning;
        public static readonly TraceLevel TraceInfo = TraceLevel.Info;
        public static readonly TraceLevel TraceVerbose = TraceLevel.Verbose;

        public static void Write(string message, TraceLevel level)
        {
            Trace.WriteLineIf(traceSwitch.Level >= level, message, "Dradatix.Core " + level);
        }

        /// <summary>
        /// Enter and Exit name the calling method.
        /// </summary>
        public static void Enter(TraceLevel level)
        {
            if (traceSwitch.Level >= level)
                Write("Enter " + new StackFrame(1).GetMethod().Name, level);
        }

        public static void Exit(TraceLevel level)
        {
            if (traceSwitch.Level >= level)
                Write("Exit " + new StackFrame(1).GetMethod().Name, level);
        }
    }
}
