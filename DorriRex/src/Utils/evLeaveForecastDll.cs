/*
 * Exposes two entry points of a native leave-forecast library through P/Invoke and sends every
 * call through one shared lock. As a result, at most one call into the library runs at a time
 * through this class. Callers pass connection details, employee and leave codes and an integer
 * as-at date. The figures come back through ref parameters, and the native int result is returned
 * unchanged.
 */
using System.Runtime.InteropServices;
using WebApiViewModels.ViewModels;

namespace DorriRex.Utils
{
    public static class EvLeaveForecastDll
    {
        /// <summary>
        /// Must match the native export's name, argument order and types, because the marshaller
        /// cannot check them; strings cross as UTF-16 and the call uses stdcall. Each ref argument
        /// passes the address of the caller's variable, so values the native code writes there
        /// reach the caller. The bool is marshalled as a four-byte Windows BOOL by default.
        /// </summary>
        [DllImport("evLeaveForecast.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int ForecastLeaveCode(
                string payrollServer,
                string payrollDatabase,
                string userName,
                string password,
                string empCode,
                string leaveCode,
                int leaveType,
                string contractHoursCode,
                int asAtDate,
                ref double totEntHours,
                ref double totEntDays,
                ref double postEntHours,
                ref double postEntDays,
                ref double postProHours,
                ref double postProDays,
                ref double preEntHours,
                ref double preEntDays,
                ref double pre78EntHours,
                ref double pre78EntDays,
                ref double takenHours,
                ref double takenDays,
                ref double hoursPerDay,
                ref double daysPerWeek,
                ref int entitlementDate,
                ref int prorataDate,
                ref bool isShiftsWorked
            );

        /// <summary>
        /// One lock object serves both wrappers, so a single-employee forecast and a batch forecast
        /// never run at the same time.
        /// </summary>
        private readonly static object SyncRoot = new object();

        /// <summary>
        /// Passes every argument through unchanged, with employeeCode as empCode, and returns the
        /// native result as is. Callers block while another forecast holds the lock.
        /// </summary>
        public static int ForecastLeaveCodeWrapper(
                string payrollServer,
                string payrollDatabase,
                string userName,
                string password,
                string employeeCode,
                string leaveCode,
                int leaveType,
                string contractHoursCode,
                int asAtDate,
                ref double totEntHours,
                ref double totEntDays,
                ref double postEntHours,
                ref double postEntDays,
                ref double postProHours,
                ref double postProDays,
                ref double preEntHours,
                ref double preEntDays,
                ref double pre78EntHours,
                ref double pre78EntDays,
                ref double takenHours,
                ref double takenDays,
                ref double hoursPerDay,
                ref double daysPerWeek,
                ref int entitlementDate,
                ref int prorataDate,
                ref bool isShiftsWorked
            )
        {
            // The lock covers the whole native call, including the write-back of the ref values.
            lock (SyncRoot)
                return ForecastLeaveCode(payrollServer, payrollDatabase, userName, password, employeeCode, leaveCode, leaveType, contractHoursCode,
            asAtDate,
            ref totEntHours,
            ref totEntDays,
            ref postEntHours,
            ref postEntDays,
            ref postProHours,
            ref postProDays,
            ref preEntHours,
            ref preEntDays,
            ref pre78EntHours,
            ref pre78EntDays,
            ref takenHours,
            ref takenDays,
            ref hoursPerDay,
            ref daysPerWeek,
            ref entitlementDate,
            ref prorataDate,
            ref isShiftsWorked
            );
        }//ForecastLeaveCodeWrapper

        /// <summary>
        /// Batch form: takes an employee count and a list in one string, and a leave type as a
        /// string rather than an int. It returns the shift flag as an int, plus two more ints,
        /// results and elapsedMilliSeconds, through ref.
        /// </summary>
        [DllImport("evLeaveForecast.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int ForecastLeaveCodes(
                string payrollServer,
                string payrollDatabase,
                string userName,
                string password,
                int empCodeCount,
                string empCodeList,
                string leaveCode,
                string leaveType,
                string contractHoursCode,
                int asAtDate,
                ref double totEntHours,
                ref double totEntDays,
                ref double postEntHours,
                ref double postEntDays,
                ref double postProHours,
                ref double postProDays,
                ref double preEntHours,
                ref double preEntDays,
                ref double pre78EntHours,
                ref double pre78EntDays,
                ref double takenHours,
                ref double takenDays,
                ref double hoursPerDay,
                ref double daysPerWeek,
                ref int entitlementDate,
                ref int prorataDate,
                ref int isShiftsWorked,
                ref int results, 
                ref int elapsedMilliSeconds
            );

        /// <summary>
        /// Follows the same pattern as ForecastLeaveCodeWrapper, passing arguments straight through
        /// to the batch export under the shared lock.
        /// </summary>
        public static int ForecastLeaveCodesWrapper(
                string payrollServer,
                string payrollDatabase,
                string userName,
                string password,
                int empCodeCount,
                string empCodeList,
                string leaveCode,
                string leaveType,
                string contractHoursCode,
                int asAtDate,
                ref double totEntHours,
                ref double totEntDays,
                ref double postEntHours,
                ref double postEntDays,
                ref double postProHours,
                ref double postProDays,
                ref double preEntHours,
                ref double preEntDays,
                ref double pre78EntHours,
                ref double pre78EntDays,
                ref double takenHours,
                ref double takenDays,
                ref double hoursPerDay,
                ref double daysPerWeek,
                ref int entitlementDate,
                ref int prorataDate,
                ref int isShiftsWorked,
                ref int results, 
                ref int elapsedMilliSeconds
            )
        {
            // Shares SyncRoot with the single-code wrapper, so batch and single calls queue behind
            // each other.
            lock (SyncRoot)
                return ForecastLeaveCodes(payrollServer, payrollDatabase, userName, password, empCodeCount, empCodeList, leaveCode, leaveType, contractHoursCode,
                    asAtDate,
                    ref totEntHours,
                    ref totEntDays,
                    ref postEntHours,
                    ref postEntDays,
                    ref postProHours,
                    ref postProDays,
                    ref preEntHours,
                    ref preEntDays,
                    ref pre78EntHours,
                    ref pre78EntDays,
                    ref takenHours,
                    ref takenDays,
                    ref hoursPerDay,
                    ref daysPerWeek,
                    ref entitlementDate,
                    ref prorataDate,
                    ref isShiftsWorked,
                    ref results,
                    ref elapsedMilliSeconds
                    );
        }//ForecastLeaveCodesWrapper
    }
}
