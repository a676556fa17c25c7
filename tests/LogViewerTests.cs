/*
 * Writes one error and one information entry to a fresh event log and reloads them through the
 * configuration class. It then checks that the log form lists both entries and that the Errors
 * filter leaves only the error. The Field helper reaches the form's private controls by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClientServicesConfigLib;
using SoldaLia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shares the EventLog collection with the gateway tests, so xUnit never runs them alongside
    /// each other on the same log.
    /// </summary>
    [Collection("EventLog")]
    public class LogViewerTests
    {
        [Fact]
        public void LoggedEntriesComeBackAndTheFormFiltersErrors()
        {
            TestEnvironment.UseFreshEventLog();
            var config = new ClientServicesConfigClass();
            config.LogMessage("Payroll A", MessageEnum.Error, "cannot connect");
            config.LogMessage("Payroll B", MessageEnum.Information, "lookups sent");

            config.LoadMessageLog();

            var error = config.MessagesList.Single(m => m.DbDescription == "Payroll A");
            Assert.Equal("Error", error.MessageType);
            Assert.EndsWith(": cannot connect", error.MessageDetails);
            // Information entries come back typed as Log, not Information.
            Assert.Equal("Log", config.MessagesList.Single(m => m.DbDescription == "Payroll B").MessageType);

            using (var form = new LogForm())
            {
                var grid = (DataGridView)Field(form, "LogGridView");
                Assert.Equal(2, ((List<MessageClass>)grid.DataSource).Count);

                ((ComboBox)Field(form, "FilterComboBox")).SelectedItem = "Errors";

                var shown = (List<MessageClass>)grid.DataSource;
                Assert.Equal(new[] { "Payroll A" }, shown.Select(m => m.DbDescription));
            }
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
