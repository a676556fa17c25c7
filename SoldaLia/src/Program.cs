/*
 * Starts the log viewer on an STA thread, then runs LogForm's message loop until that form closes.
 */
using System;
using System.Windows.Forms;

namespace SoldaLia
{
    static class Program
    {
        /// <summary>
        /// Starts the log viewer.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // False selects GDI text rendering; this must run before any window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LogForm());
        }
    }
}
