/*
 * Runs an external console program with a database path, employee number and date, reads its
 * standard output as JSON, and deserializes it into an employee record holding an array of leave
 * rows. QuoteArgument wraps the path and employee number so that spaces, quotes and backslashes
 * reach the child program as single arguments. Empty output yields a record with an empty employee
 * number and a null leave list.
 */
using System;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;

namespace EvlaVo
{
    public class FenteVikLeave
    {
        public FenteVikLeave()
        {
        }

        public EmpLeaveEmpNo WEGetLeaveForEmployeeAndDate(string DBPath, string EmployeeNo, DateTime LeaveDate)
        {
            Process pProcess = new Process();
            pProcess.StartInfo.FileName = "WELeaveCalcConsole.exe";
            // The date is passed as eight digits, for example 15 March 2024 becomes 20240315.
            pProcess.StartInfo.Arguments = QuoteArgument(DBPath) + " " + QuoteArgument(EmployeeNo) + " " + LeaveDate.ToString("yyyyMMdd");
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.Start();

            // Reading all output before WaitForExit keeps the child from blocking on a full
            // redirected pipe. Trailing CR and LF characters are trimmed so that output of just a
            // newline counts as empty.
            string strOutput = pProcess.StandardOutput.ReadToEnd().TrimEnd("\r\n".ToCharArray());

            pProcess.WaitForExit();

            EmpLeaveEmpNo WEReturnMsg = new EmpLeaveEmpNo();

            if (strOutput != "")
            {
                WEReturnMsg = JsonConvert.DeserializeObject<EmpLeaveEmpNo>(strOutput);
            }
            else
            {
                // An empty EmployeeNo marks "no result" to callers, and EmployeeLeaveList stays
                // null in that case.
                WEReturnMsg.EmployeeNo = "";
            }

            return WEReturnMsg;
        }

        /// <summary>
        /// Quotes a value for Windows command-line parsing, and null becomes an empty quoted
        /// string. Backslashes before a quote are doubled plus one, and trailing backslashes are
        /// doubled because the closing quote follows. For example, C:\dir\ becomes "C:\dir\\" and
        /// a"b becomes "a\"b".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;

            foreach (char c in value ?? "")
            {
                if (c == '\\')
                {
                    // Backslashes are held back because how many get written depends on whether a
                    // quote follows them.
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    quoted.Append('\\', backslashes);
                }

                backslashes = 0;
                quoted.Append(c);
            }

            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }
    }

    public class EmpLeaveTable
    {
        public EmpLeaveTable()
        {
        }

        public string LeaveType { get; set; }

        public string LeaveDescription { get; set; }

        public double LeaveEntitled { get; set; }

        public double LeaveAccrued { get; set; }

        public double LeavePlanned { get; set; }
    }

    public class EmpLeaveEmpNo
    {
        public EmpLeaveEmpNo()
        {
        }

        public string EmployeeNo { get; set; }

        public EmpLeaveTable[] EmployeeLeaveList { get; set; }
    }
}
