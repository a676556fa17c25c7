using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    [CollectionDefinition("EventLog", DisableParallelization = true)]
    public class EventLogCollection
    {
    }

    /// <summary>
    /// Points Mono's event log and the config folder at folders of the test's own.
    /// </summary>
    public static class TestEnvironment
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void UseFreshEventLog()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + NewFolder());
        }

        /// <summary>
        /// Sets the registry value that ClientServicesConfigClass reads its folder from.
        /// </summary>
        public static string UseFreshConfigFolder()
        {
            var folder = NewFolder();
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Galnomex"))
            {
                key.SetValue("MCSConfigXmlLocation", folder);
            }
            return folder;
        }
    }
}
