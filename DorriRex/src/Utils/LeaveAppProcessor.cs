/*
 * Turns stored leave definitions into current leave balances by calling the EvLeaveForecastDll
 * wrapper. The payroll connection details come from a ValbedorDbContext, and the forecast date is
 * sent as a yyyyMMdd integer. Three methods call ForecastLeaveCodeWrapper once per leave row and
 * either build new forecast views or overwrite the rows in place. The two
 * UpdateEmployeesLeaveBalances overloads pack all rows into one ForecastLeaveCodesWrapper call and
 * read the results back from parallel arrays by index. Each forecast method skips result codes 2,
 * 6, 7 and 8, turns any other non-zero code into an exception through HandleError, and rounds most
 * hour and day figures to four places; LeaveTypeInt and GetLveHours supply the integer leave type
 * and the unprocessed hours those methods need.
 */
using DorriRex.Managers;
using WebApiViewModels.PayrollViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using static DorriRex.Managers.EmployeeManager;
using NHibernate;
using NHibernate.Linq;

namespace DorriRex.Utils
{
    /// <summary>
    /// Every method takes the payroll context, the lists and any NHibernate session it needs as
    /// arguments, and no method keeps data between calls.
    /// </summary>
    public class LeaveAppProcessor
    {
        /// <summary>
        /// Lock object taken only while Instance creates the shared object for the first time.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// The class declares no constructor, so the default public one still lets callers create
        /// instances other than this shared one.
        /// </summary>
        public static LeaveAppProcessor Instance
        {
            get
            {
                // Double-checked creation. The outer null test skips the lock once the object
                // exists, and the inner test under SyncRoot stops two threads that both saw null
                // from each creating one.
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new LeaveAppProcessor();
                        }
                    }
                }
                return _instance;
            }
        }

        private readonly ISession session;

        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static LeaveAppProcessor _instance = null;

        #region GetLeaveBalanceByDate
        /// <summary>
        /// Forecasts every leave definition of one employee and returns a new
        /// EmployeeLeaveForecastView for each row the wrapper answered with 0. The employee is
        /// given by empCode, not by each row's own EmpCode. Rows with an empty LeaveType or a skip
        /// code are left out without error. Any other failure throws ApplicationException and no
        /// list is returned. The input rows are only read.
        /// </summary>
        public List<EmployeeLeaveForecastView> GetLeaveBalanceByDate(string empCode, DateTime? byDate,
            ValbedorDbContext merDbContext, List<EmployeeLeaveView> empLeaveDefList, List<EmployeeUnprocessedLeaveView> empUnprocessedLve, ISession session)
        {
            var empLveList = new List<EmployeeLeaveForecastView>();
            try
            {
                // Each definition gets its own wrapper call, so n rows mean n calls.
                foreach (var lve in empLeaveDefList)
                {
                    if (String.IsNullOrEmpty(lve.LeaveType))
                        continue;
                    // The four connection values are read from the context on every iteration, and
                    // each call gets the same values.
                    string userName = merDbContext.PayrollUserName;
                    string password = merDbContext.PayrollPassword;
                    string serverName = merDbContext.PayrollServerName;
                    string database = merDbContext.PayrollDatabaseName;
                    string empcode = empCode;
                    // The forecast date is formatted as its year, month and day digits and parsed
                    // as an integer. A null byDate therefore sends the 1970-01-01 fallback as
                    // 19700101.
                    var forcastDate = Int32.Parse(string.Format("{0:yyyyMMdd}", byDate ?? DateTime.Parse("1970-01-01")));
                    string leaveCode = lve.LeaveCode;
                    // Names LeaveTypeInt does not recognise become -1 and are still sent to the
                    // wrapper.
                    int leaveType = LeaveTypeInt(lve.LeaveType);
                    string errorMsg = string.Empty;
                    // All outputs start at zero and are passed by ref so the wrapper can write the
                    // forecast into them.
                    double cuAccrualHrs = 0;
                    double cuAccrualDays = 0;
                    double postEntHours = 0;
                    double postEntDays = 0;
                    double postProHours = 0;
                    double postProDays = 0;
                    double preEntHours = 0;
                    double preEntDays = 0;
                    double pre78EntHours = 0;
                    double pre78EntDays = 0;
                    double otherHours = 0;
                    double otherDays = 0;
                    double hrsPerDay = 0;
                    double daysPerWeek = 0;
                    int postEntDate = 0;
                    int postProDate = 0;
                    bool bHonourMAXANNLVE = false;

                    var iResult = EvLeaveForecastDll.ForecastLeaveCodeWrapper(serverName, database, userName, password,
                                                        empcode, leaveCode, leaveType, errorMsg, forcastDate, ref cuAccrualHrs, ref cuAccrualDays,
                                                        ref postEntHours, ref postEntDays,
                                                        ref postProHours, ref postProDays,
                                                        ref preEntHours, ref preEntDays,
                                                        ref pre78EntHours, ref pre78EntDays,
                                                        ref otherHours, ref otherDays,
                                                        ref hrsPerDay, ref daysPerWeek,
                                                        ref postEntDate, ref postProDate, ref bHonourMAXANNLVE);

                    // A non-zero result is an error code; GetErrMsg turns it into the text used in
                    // the exception message.
                    if (iResult != 0)
                    {
                        string errMsg = String.Format("Leave Forecast DLL returned error: {0}.", GetErrMsg(iResult));
                        switch (iResult)
                        {
                            case 2:
                                //Error 2 - "Employee not found" is normal for agencies or part time leave employees
                                continue;
                            case 6:
                                //Error 6 - "Leave code not found" is is normal for leave employees who haven't been invoiced yet 
                                continue;
                        }
                        // Codes 7 and 8 are skipped the same way, so such a row is simply absent
                        // from the result.
                        if (iResult == 7 || iResult == 8)
                        {
                            continue;
                        }
                        // Any other code throws here. The ApplicationException handler below
                        // catches it and throws again, which ends the whole loop.
                        HandleError(new Exception(errMsg));
                    }
                    else
                    {
                        // The library returns dates as yyyyMMdd integers. If it leaves a date at
                        // 0, ParseExact throws a FormatException. The general catch below then
                        // ends the loop and rethrows it as an ApplicationException.
                        var el = new EmployeeLeaveForecastView()
                        {
                            EmpCode = empCode,
                            FirstName = lve.FirstName,
                            Surname = lve.Surname,
                            LeaveType = lve.LeaveType,
                            LeaveCode = lve.LeaveCode,
                            PostEntDate = DateTime.ParseExact(postEntDate.ToString(), "yyyyMMdd", null),
                            PostEntHours = Math.Round(postEntHours, 4),
                            PostEntDays = Math.Round(postEntDays, 4),
                            PostProDate = DateTime.ParseExact(postProDate.ToString(), "yyyyMMdd", null),
                            PostProHours = Math.Round(postProHours, 4),
                            PostProDays = Math.Round(postProDays, 4),
                            CurrentAccrualDate = DateTime.ParseExact(postProDate.ToString(), "yyyyMMdd", null),
                            CurrentAccrualHours = Math.Round(cuAccrualHrs, 4),
                            CurrentAccrualDays = Math.Round(cuAccrualDays, 4),
                            PreEntHours = Math.Round(preEntHours, 4),
                            PreEntDays = Math.Round(preEntDays, 4),
                            Pre78EntHours = Math.Round(pre78EntHours, 4),
                            Pre78EntDays = Math.Round(pre78EntDays, 4),
                            HoursPerDay = hrsPerDay,
                            DaysPerWeek = daysPerWeek,
                            FirstEntPeriod = lve.FirstEntPeriod,
                            DefPostEntDate = lve.PostEntDate,
                            DefPostEntHours = Math.Round(lve.PostEntHours.Value, 4),
                            DefPostEntDays = (hrsPerDay > 0) == true ? Math.Round(lve.PostEntHours.Value / hrsPerDay, 4) : 0,
                            DefPostProDate = lve.PostProDate,
                            DefPostProHours = Math.Round(lve.PostProHours.Value, 4) ,
                            DefPostProDays = (hrsPerDay > 0) == true ? Math.Round(lve.PostProHours.Value/hrsPerDay, 4) : 0,
                            DefTakenDate = lve.TakenDate,
                            DefTakenHours = Math.Round(lve.TakenHours.Value, 4),
                            DefTakenDays = (hrsPerDay > 0) == true ? Math.Round(lve.TakenHours.Value / hrsPerDay, 4) : 0 
                        };
                        // Unprocessed figures are filled only when an unprocessed list is given.
                        // If GetLveHours or the division fails, both fields stay unset but the row
                        // is still added.
                        try
                        {
                            if (empUnprocessedLve != null)
                            {
                                el.UnprocessedHours = GetLveHours(session, empUnprocessedLve, leaveType, lve.LeaveCode);
                                // Days are hours divided by HoursPerDay: 15.2 unprocessed hours at
                                // 7.6 hours a day give 2. A null, zero or negative HoursPerDay
                                // gives 0 instead of dividing. The Def days in the initializer
                                // above follow the same rule, using the wrapper's hrsPerDay.
                                el.UnprocessedDays = (el.HoursPerDay > 0) == true ? Math.Round(el.UnprocessedHours.Value / el.HoursPerDay.Value, 4) : 0;
                            }
                        }
                        catch
                        {
                            //Don't let errors stop calcs.
                        }

                        // Only rows that reach this point are returned, so the output can be
                        // shorter than empLeaveDefList while keeping its order.
                        empLveList.Add(el);
                    }
                }
            }
            catch (ApplicationException err)
            {
                // This includes the exception HandleError threw inside the loop; it is thrown
                // again as a new ApplicationException that carries only the message.
                HandleError(err);
            }
            catch (Exception e)
            {
                // Any other exception is rethrown as an ApplicationException, so the caller never
                // gets a partial list.
                HandleError(e);
            }

            // Reached only when the loop finished without an exception.
            return empLveList;
        }
        #endregion
        
        #region UpdateEmployeeLeaveBalance
        /// <summary>
        /// Refreshes stored balances by writing the wrapper's results into the same
        /// EmployeeLeaveView objects it was given. The returned list holds references to those
        /// input rows, but only the ones the wrapper answered with 0. Skipped rows keep their old
        /// values. Any other code or exception ends the call with ApplicationException, and rows
        /// updated before that point stay changed.
        /// </summary>
        public List<EmployeeLeaveView> UpdateEmployeeLeaveBalance(DateTime? byDate, ValbedorDbContext merDbContext, 
            List<EmployeeLeaveView> empLeaveDefList)
        {
            var empLveList = new List<EmployeeLeaveView>();
            try
            {
                // Empty LeaveType rows are skipped before any wrapper call.
                foreach (var lve in empLeaveDefList)
                {
                    if (String.IsNullOrEmpty(lve.LeaveType))
                        continue;
                    string userName = merDbContext.PayrollUserName;
                    string password = merDbContext.PayrollPassword;
                    string serverName = merDbContext.PayrollServerName;
                    string database = merDbContext.PayrollDatabaseName;
                    // Unlike GetLeaveBalanceByDate, the employee code comes from each row, so one
                    // call can cover leave rows of several employees.
                    string empcode = lve.EmpCode;
                    // Same yyyyMMdd integer encoding as in GetLeaveBalanceByDate; a null byDate
                    // sends 19700101.
                    var forcastDate = Int32.Parse(string.Format("{0:yyyyMMdd}", byDate ?? DateTime.Parse("1970-01-01")));
                    string leaveCode = lve.LeaveCode;
                    int leaveType = LeaveTypeInt(lve.LeaveType);
                    string errorMsg = string.Empty;
                    double cuAccrualHrs = 0;
                    double cuAccrualDays = 0;
                    double postEntHours = 0;
                    double postEntDays = 0;
                    double postProHours = 0;
                    double postProDays = 0;
                    double preEntHours = 0;
                    double preEntDays = 0;
                    double pre78EntHours = 0;
                    double pre78EntDays = 0;
                    double otherHours = 0;
                    double otherDays = 0;
                    double hrsPerDay = 0;
                    double daysPerWeek = 0;
                    int postEntDate = 0;
                    int postProDate = 0;
                    bool bHonourMAXANNLVE = false;

                    var iResult = EvLeaveForecastDll.ForecastLeaveCodeWrapper(serverName, database, userName, password,
                                                        empcode, leaveCode, leaveType, errorMsg, forcastDate, ref cuAccrualHrs, ref cuAccrualDays,
                                                        ref postEntHours, ref postEntDays,
                                                        ref postProHours, ref postProDays,
                                                        ref preEntHours, ref preEntDays,
                                                        ref pre78EntHours, ref pre78EntDays,
                                                        ref otherHours, ref otherDays,
                                                        ref hrsPerDay, ref daysPerWeek,
                                                        ref postEntDate, ref postProDate, ref bHonourMAXANNLVE);

                    // The codes are handled exactly as in GetLeaveBalanceByDate: 2, 6, 7 and 8
                    // skip the row, and anything else throws.
                    if (iResult != 0)
                    {
                        string errMsg = String.Format("Leave DLL returned error: {0}.", GetErrMsg(iResult));
                        switch (iResult)
                        {
                            case 2:
                                //Error 2 - "Employee not found" is normal for agencies or part time leave employees
                                continue;
                            case 6:
                                //Error 6 - "Leave code not found" is is normal for leave employees who haven't been invoiced yet 
                                continue;
                        }
                        if (iResult == 7 || iResult == 8)
                        {
                            continue;
                        }
                        // The throw here is caught below and rethrown, so rows after this one are
                        // never processed.
                        HandleError(new Exception(errMsg));
                    }
                    else
                    {
                        // A returned 0 for either date fails ParseExact, and the catch blocks turn
                        // that into ApplicationException.
                        lve.PostEntDate = DateTime.ParseExact(postEntDate.ToString(), "yyyyMMdd", null);
                        lve.PostEntHours = Math.Round(postEntHours, 4);
                        lve.PostEntDays = Math.Round(postEntDays, 4);
                        lve.PostProDate = DateTime.ParseExact(postProDate.ToString(), "yyyyMMdd", null);
                        lve.PostProHours = Math.Round(postProHours, 4);
                        lve.PostProDays = Math.Round(postProDays, 4);
                        // Only the day figures of the two pre-entitlement balances are copied
                        // back. The wrapper's hour figures for them and its current accrual are
                        // not stored on the row.
                        lve.PreEntDays = Math.Round(preEntDays, 4);
                        lve.Pre78EntDays = Math.Round(pre78EntDays, 4);
                        // HoursPerDay and DaysPerWeek are stored as returned, without the
                        // four-place rounding.
                        lve.HoursPerDay = hrsPerDay;
                        lve.DaysPerWeek = daysPerWeek;
                        
                        // Adds the caller's own object, so a change made through either list shows
                        // in both.
                        empLveList.Add(lve);
                    }
                }
            }
            catch (ApplicationException err)
            {
                // Both handlers rethrow through HandleError, so no partial list is ever returned.
                HandleError(err);
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            return empLveList;
        }
        #endregion

        #region UpdateEmployeesLeaveBalances
        /// <summary>
        /// Batch overload. It gathers the EmployeeLeaves rows of all employees into one list and
        /// forecasts them in a single ForecastLeaveCodesWrapper call. It then writes the results
        /// into those same row objects and reattaches the rows to the employees. It returns the
        /// same empViewList it was given, changed in place.
        /// </summary>
        public IList<EmployeeView> UpdateEmployeesLeaveBalances(DateTime? byDate, ValbedorDbContext merDbContext, 
            IList<EmployeeView> empViewList)
        {
            // Get all employees's from empViewList
            var empLeaveDefList = new List<EmployeeLeaveView>();
            // A null EmployeeLeaves makes AddRange throw before the try, so that exception reaches
            // the caller without the prefix used below.
            foreach (var emp in empViewList)
            {
                var empLeaveList = emp.EmployeeLeaves;
                empLeaveDefList.AddRange(empLeaveList);
            }

            // With no leave rows at all, the list is returned as is and the wrapper is never
            // called.
            var count = empLeaveDefList.Count();
            if (count < 1)
                return empViewList;
            var empCode = new string[count];
            var leaveCode = new string[count];
            var leaveType = new int[count];

            // Codes and type names are trimmed only in these arrays; the row objects keep their
            // untrimmed EmpCode, which matters for the regrouping at the end. A null EmpCode,
            // LeaveCode or LeaveType throws here, outside the try.
            empCode = empLeaveDefList.Select(x => x.EmpCode.Trim()).ToArray();
            leaveCode = empLeaveDefList.Select(x => x.LeaveCode.Trim()).ToArray();
            leaveType = empLeaveDefList.Select(x => LeaveTypeInt(x.LeaveType.Trim())).ToArray();
            string userName = merDbContext.PayrollUserName;
            string password = merDbContext.PayrollPassword;
            string serverName = merDbContext.PayrollServerName;
            string database = merDbContext.PayrollDatabaseName;
            // Same yyyyMMdd integer encoding as the per-row methods; a null byDate sends 19700101.
            var forcastDate = Int32.Parse(string.Format("{0:yyyyMMdd}", byDate ?? DateTime.Parse("1970-01-01")));
            string errorMsg = string.Empty;
            // One slot per row: index i of every array is read as the result for row i of
            // empLeaveDefList.
            double[] cuAccrualHrs = new double[count];
            double[] cuAccrualDays = new double[count];
            double[] postEntHours = new double[count];
            double[] postEntDays = new double[count];
            double[] postProHours = new double[count];
            double[] postProDays = new double[count];
            double[] preEntHours = new double[count];
            double[] preEntDays = new double[count];
            double[] pre78EntHours = new double[count];
            double[] pre78EntDays = new double[count];
            double[] otherHours = new double[count];
            double[] otherDays = new double[count];
            double[] hrsPerDay = new double[count];
            double[] daysPerWeek = new double[count];
            int[] postEntDate = new int[count];
            int[] postProDate = new int[count];
            int[] bHonourMAXANNLVE = new int[count];
            int[] otherFlag = new int[count];
            int tArSize = 0;
            int iResult = 0;

            try
            {
                // The codes go as one string of quoted, comma-separated values, so codes A1 and B2
                // become "A1","B2". The leave types are joined unquoted, so 1 and 0 become 1,0.
                var empCdArray = $"{string.Join(",", empCode.Select(x => "\"" + x + "\""))}";
                var lveCdArray = $"{string.Join(",", leaveCode.Select(x => "\"" + x + "\""))}";

                // count is passed next to the packed strings, and each output array is passed as a
                // reference to its element 0. The loop below then reads all count entries of every
                // array.
                iResult = EvLeaveForecastDll.ForecastLeaveCodesWrapper(
                                                    serverName, database, userName, password,
                                                    count, 
                                                    empCdArray,
                                                    lveCdArray,
                                                    string.Join(",", leaveType), 
                                                    errorMsg, forcastDate, 
                                                    ref cuAccrualHrs[0], ref cuAccrualDays[0],
                                                    ref postEntHours[0], ref postEntDays[0],
                                                    ref postProHours[0], ref postProDays[0],
                                                    ref preEntHours[0], ref preEntDays[0],
                                                    ref pre78EntHours[0], ref pre78EntDays[0],
                                                    ref otherHours[0], ref otherDays[0],
                                                    ref hrsPerDay[0], ref daysPerWeek[0],
                                                    ref postEntDate[0], ref postProDate[0], ref bHonourMAXANNLVE[0],
                                                    ref otherFlag[0],
                                                    ref tArSize);

                // One result code covers the whole batch, so a single skip code returns before any
                // row is updated.
                if (iResult != 0)
                {
                    string errMsg = String.Format("Leave DLL returned error: {0}.", GetErrMsg(iResult));
                    switch (iResult)
                    {
                        case 2:
                            //Error 2 - "Employee not found" is normal for agencies or part time leave employees
                            return empViewList;
                        case 6:
                            // Error 6 - "Leave code not found" is is normal for leave employees who haven't been invoiced yet
                            return empViewList;
                    }
                    if (iResult == 7 || iResult == 8)
                    {
                        return empViewList;
                    }
                    // Other codes throw ApplicationException, which the catch below wraps again as
                    // a plain Exception with the ForecastLeaveCodes prefix.
                    HandleError(new Exception(errMsg));
                }
                else
                {
                    // These objects are the same instances that each employee's EmployeeLeaves
                    // held, because AddRange copied the references.
                    for (int i = 0; i < count; i++)
                    {
                        empLeaveDefList[i].PostEntDate = DateTime.ParseExact(postEntDate[i].ToString(), "yyyyMMdd", null);
                        empLeaveDefList[i].PostProDate = DateTime.ParseExact(postProDate[i].ToString(), "yyyyMMdd", null);
                        empLeaveDefList[i].PostEntHours = Math.Round(postEntHours[i], 4);
                        empLeaveDefList[i].PostEntDays = Math.Round(postEntDays[i], 4);
                        empLeaveDefList[i].PostProHours = Math.Round(postProHours[i], 4);
                        empLeaveDefList[i].PostProDays = Math.Round(postProDays[i], 4);
                        // As in UpdateEmployeeLeaveBalance, only the pre-entitlement day figures
                        // are stored, not the hour figures.
                        empLeaveDefList[i].PreEntDays = Math.Round(preEntDays[i], 4);
                        empLeaveDefList[i].Pre78EntDays = Math.Round(pre78EntDays[i], 4);
                        empLeaveDefList[i].HoursPerDay = hrsPerDay[i];
                        empLeaveDefList[i].DaysPerWeek = daysPerWeek[i];
                    }
                    // Each EmployeeLeaves list is rebuilt from all rows whose untrimmed EmpCode
                    // equals the employee's EmpCode. A row whose EmpCode matches no employee
                    // disappears. Two employees with the same code both end up with the rows of
                    // both.
                    foreach (var empView in empViewList)
                    { 
                        // copy all records with a given empCode
                        empView.EmployeeLeaves = empLeaveDefList.Where(x => x.EmpCode == empView.EmpCode).ToList();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including the ApplicationException from HandleError or a
                // FormatException from ParseExact, is replaced by an Exception whose message is
                // this prefix plus the original message.
                throw new Exception("Error calling ForecastLeaveCodes.Dll: " + e.Message);
            }
            return empViewList;
        }
        #endregion

        #region UpdateEmployeeLeaveBalanceChangedSince
        /// <summary>
        /// Refreshes only rows whose latest transaction date lies after changedSince and no later
        /// than today. It writes the wrapper's results and a computed TotalAccrualHours into the
        /// given row objects. Rows outside that window, rows with an empty LeaveType and rows with
        /// a skip code are left out of the returned list.
        /// </summary>
        public List<EmployeeLeaveBalanceChangesSinceView> UpdateEmployeeLeaveBalanceChangedSince(DateTime? byDate, 
            ValbedorDbContext merDbContext, DateTime periodend, string accrualRuleName, List<EmployeeUnprocessedLeaveView> unProcessedhoursList,
            List<EmployeeLeaveBalanceChangesSinceView> empLeaveDefList, DateTime? changedSince)
        {
            var empLveList = new List<EmployeeLeaveBalanceChangesSinceView>();
            try
            {
                foreach (var lve in empLeaveDefList)
                {
                    // Takes the later of PostEntDate and PostProDate. When the comparison is
                    // false, including when the two are equal, PostProDate is taken.
                    DateTime? lastTransDate = lve.PostEntDate > lve.PostProDate ? lve.PostEntDate : lve.PostProDate;
                    // Lifted comparisons are false when either side is null, so a null
                    // changedSince or a null lastTransDate puts the row outside the window. For
                    // example, changedSince a week ago with lastTransDate yesterday qualifies, but
                    // a lastTransDate later than today does not.
                    if (lastTransDate <= DateTime.Today && changedSince < lastTransDate)
                    {
                        // This check runs only for rows inside the window, and such a skipped row
                        // gets no null placeholder.
                        if (String.IsNullOrEmpty(lve.LeaveType))
                            continue;
                        string userName = merDbContext.PayrollUserName;
                        string password = merDbContext.PayrollPassword;
                        string serverName = merDbContext.PayrollServerName;
                        string database = merDbContext.PayrollDatabaseName;
                        string empcode = lve.EmpCode;
                        // Same yyyyMMdd integer encoding as the other methods; a null byDate sends
                        // 19700101.
                        var forcastDate = Int32.Parse(string.Format("{0:yyyyMMdd}", byDate ?? DateTime.Parse("1970-01-01")));
                        string leaveCode = lve.LeaveCode;
                        int leaveType = LeaveTypeInt(lve.LeaveType);
                        string errorMsg = string.Empty;
                        double cuAccrualHrs = 0;
                        double cuAccrualDays = 0;
                        double postEntHours = 0;
                        double postEntDays = 0;
                        double postProHours = 0;
                        double postProDays = 0;
                        double preEntHours = 0;
                        double preEntDays = 0;
                        double pre78EntHours = 0;
                        double pre78EntDays = 0;
                        double otherHours = 0;
                        double otherDays = 0;
                        double hrsPerDay = 0;
                        double daysPerWeek = 0;
                        int postEntDate = 0;
                        int postProDate = 0;
                        bool bHonourMAXANNLVE = false;

                        var iResult = EvLeaveForecastDll.ForecastLeaveCodeWrapper(serverName, database, userName, password,
                                                            empcode, leaveCode, leaveType, errorMsg, forcastDate, ref cuAccrualHrs, ref cuAccrualDays,
                                                            ref postEntHours, ref postEntDays,
                                                            ref postProHours, ref postProDays,
                                                            ref preEntHours, ref preEntDays,
                                                            ref pre78EntHours, ref pre78EntDays,
                                                            ref otherHours, ref otherDays,
                                                            ref hrsPerDay, ref daysPerWeek,
                                                            ref postEntDate, ref postProDate, ref bHonourMAXANNLVE);

                        // The codes are handled as in the other per-row methods: 2, 6, 7 and 8
                        // skip the row, and anything else throws.
                        if (iResult != 0)
                        {
                            string errMsg = String.Format("Leave DLL returned error: {0}.", GetErrMsg(iResult));
                            switch (iResult)
                            {
                                case 2:
                                    //Error 2 - "Employee not found" is normal for agencies or part time leave employees
                                    continue;
                                case 6:
                                    //Error 6 - "Leave code not found" is is normal for leave employees who haven't been invoiced yet 
                                    continue;
                            }
                            if (iResult == 7 || iResult == 8)
                            {
                                continue;
                            }
                            HandleError(new Exception(errMsg));
                        }
                        else
                        {
                            // The dates are overwritten here, but lastTransDate was taken from the
                            // old values, and EffectiveDate below receives that older date.
                            lve.PostEntDate = DateTime.ParseExact(postEntDate.ToString(), "yyyyMMdd", null);
                            lve.PostProDate = DateTime.ParseExact(postProDate.ToString(), "yyyyMMdd", null);
                            lve.PostEntHours = Math.Round(postEntHours, 4);
                            lve.PostEntDays = Math.Round(postEntDays, 4);
                            lve.PostProHours = Math.Round(postProHours, 4);
                            lve.PostProDays = Math.Round(postProDays, 4);
                            // Unlike UpdateEmployeeLeaveBalance, this method stores the current
                            // accrual hours, and the rounded value is what enters
                            // TotalAccrualHours.
                            lve.CurrentAccrualHours = Math.Round(cuAccrualHrs, 4);
                            lve.PreEntDays = Math.Round(preEntDays, 4);
                            lve.Pre78EntDays = Math.Round(pre78EntDays, 4);
                            lve.HoursPerDay = hrsPerDay;
                            lve.DaysPerWeek = daysPerWeek;
                            // Every refreshed row gets the same accrual rule name passed in.
                            lve.ExternalLeaveCode = accrualRuleName;
                            lve.EffectiveDate = lastTransDate;

                            // Unprocessed hours are matched on leave type alone, not on employee,
                            // taking the first entry of that type. If nothing matches,
                            // FirstOrDefault yields the default value of UnprocesedHours's type.
                            if (unProcessedhoursList != null && unProcessedhoursList.Count > 0) 
                            {
                                lve.TotalUnprocessedHours = unProcessedhoursList.Where(n => n.LeaveType == leaveType).Select(b => b.UnprocesedHours).FirstOrDefault();
                            }
                            else
                            {
                                lve.TotalUnprocessedHours = 0;
                            }

                            // Reset to 0 for every refreshed row.
                            lve.UnprocessedHoursToPeriodEndDate = 0;

                            //Takes the uninitialised accrual hours into account,
                            //in conjunction with Post Ent Hours and Post Pro Hours, then subtract the unprocessed hours, then total taken hours
                            //to get the total accrual.

                            lve.TotalAccrualHours = ((((pre78EntHours + preEntHours) + lve.CurrentAccrualHours) + lve.PostProHours) + lve.PostEntHours) - lve.TotalUnprocessedHours - lve.TakenHours;

                            // For example, pre78 0, pre-entitlement 10, current accrual 5, post
                            // pro 20, post ent 40, unprocessed 8 and taken 7 hours give a
                            // TotalAccrualHours above of 0+10+5+20+40−8−7 = 60. The two
                            // pre-entitlement figures enter unrounded, while the other three are
                            // the rounded stored values.
                            empLveList.Add(lve);
                        }
                    }
                    else
                    {
                        empLveList.Add(null); //No transactions to process, set to null and remove it later.
                    }
                }
            }
            catch (ApplicationException err)
            {
                HandleError(err);
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            // Iterates over a copy, because removing from the list being enumerated would throw.
            // This loop is not reached after an exception, since both catch blocks throw.
            foreach (EmployeeLeaveBalanceChangesSinceView emplv in empLveList.ToList())
            {
                if (emplv == null)
                {
                    empLveList.Remove(emplv);
                }
            }

            // Contains only the refreshed rows, in input order.
            return empLveList;
        }
        #endregion

        #region UpdateEmployeesLeaveBalances
        /// <summary>
        /// Second batch overload. It forecasts a flat list of leave rows in one
        /// ForecastLeaveCodesWrapper call. For each row it builds a new EmployeesLeaveBalanceView
        /// from the wrapper output, the row's own settings and its unprocessed hours. The input
        /// rows are read but not changed.
        /// </summary>
        public List<EmployeesLeaveBalanceView> UpdateEmployeesLeaveBalances(DateTime? byDate, ValbedorDbContext merDbContext,
            List<EmployeeLeaveView> empLeaveDefList, List<EmployeeUnprocessedLeaveView> unProcessedhoursList, ISession session)
        {
            var count = empLeaveDefList.Count();
            // Returns null when there are no rows, but an empty list for a skip code, so a caller
            // can see either one.
            if (count < 1)
                return null;
            var empCode = new string[count];
            var leaveCode = new string[count];
            var leaveType = new int[count];

            // Trimmed copies are used only for the wrapper; a null code or type name throws here,
            // outside the try.
            empCode = empLeaveDefList.Select(x => x.EmpCode.Trim()).ToArray();
            leaveCode = empLeaveDefList.Select(x => x.LeaveCode.Trim()).ToArray();
            leaveType = empLeaveDefList.Select(x => LeaveTypeInt(x.LeaveType.Trim())).ToArray();
            string userName = merDbContext.PayrollUserName;
            string password = merDbContext.PayrollPassword;
            string serverName = merDbContext.PayrollServerName;
            string database = merDbContext.PayrollDatabaseName;
            // Same yyyyMMdd integer encoding; a null byDate sends 19700101.
            var forcastDate = Int32.Parse(string.Format("{0:yyyyMMdd}", byDate ?? DateTime.Parse("1970-01-01")));
            string errorMsg = string.Empty;
            double[] cuAccrualHrs = new double[count];
            double[] cuAccrualDays = new double[count];
            double[] postEntHours = new double[count];
            double[] postEntDays = new double[count];
            double[] postProHours = new double[count];
            double[] postProDays = new double[count];
            double[] preEntHours = new double[count];
            double[] preEntDays = new double[count];
            double[] pre78EntHours = new double[count];
            double[] pre78EntDays = new double[count];
            double[] otherHours = new double[count];
            double[] otherDays = new double[count];
            double[] hrsPerDay = new double[count];
            double[] daysPerWeek = new double[count];
            int[] postEntDate = new int[count];
            int[] postProDate = new int[count];
            int[] bHonourMAXANNLVE = new int[count];
            int[] otherFlag = new int[count];
            int tArSize = 0;
            int iResult = 0;

            var emplvView = new List<EmployeesLeaveBalanceView>();

            try
            {
                // Same packing as the other batch overload: quoted comma-separated codes and
                // unquoted leave types.
                var empCdArray = $"{string.Join(",", empCode.Select(x => "\"" + x + "\""))}";
                var lveCdArray = $"{string.Join(",", leaveCode.Select(x => "\"" + x + "\""))}";

                iResult = EvLeaveForecastDll.ForecastLeaveCodesWrapper(
                                                    serverName, database, userName, password,
                                                    count,
                                                    empCdArray,
                                                    lveCdArray,
                                                    string.Join(",", leaveType),
                                                    errorMsg, forcastDate,
                                                    ref cuAccrualHrs[0], ref cuAccrualDays[0],
                                                    ref postEntHours[0], ref postEntDays[0],
                                                    ref postProHours[0], ref postProDays[0],
                                                    ref preEntHours[0], ref preEntDays[0],
                                                    ref pre78EntHours[0], ref pre78EntDays[0],
                                                    ref otherHours[0], ref otherDays[0],
                                                    ref hrsPerDay[0], ref daysPerWeek[0],
                                                    ref postEntDate[0], ref postProDate[0], ref bHonourMAXANNLVE[0],
                                                    ref otherFlag[0],
                                                    ref tArSize);

                // One result code covers the whole batch.
                if (iResult != 0)
                {
                    string errMsg = String.Format("Leave DLL returned error: {0}.", GetErrMsg(iResult));
                    switch (iResult)
                    {
                        // Returns the still-empty list, so one skip code drops every row.
                        case 2:
                            //Error 2 - "Employee not found" is normal for agencies or part time leave employees
                            return emplvView;
                        case 6:
                            // Error 6 - "Leave code not found" is is normal for leave employees who haven't been invoiced yet
                            return emplvView;
                    }
                    if (iResult == 7 || iResult == 8)
                    {
                        return emplvView;
                    }
                    // Other codes throw ApplicationException, and the catch blocks below throw
                    // again.
                    HandleError(new Exception(errMsg));
                }
                else
                {
                    // Output row i is built from index i of every result array and from row i of
                    // empLeaveDefList.
                    for (int i = 0; i < count; i++)
                    {
                        List<EmployeeUnprocessedLeaveView> unproccessHrs;

                        if (unProcessedhoursList != null && unProcessedhoursList.Count > 0)
                        {
                            // Matches on the row's EmpCode and on the integer type of its
                            // untrimmed LeaveType. A type name with surrounding spaces therefore
                            // maps to -1 here, even though the wrapper received the trimmed name.
                            unproccessHrs = unProcessedhoursList.Where(a => a.EmpCode == empLeaveDefList[i].EmpCode && a.LeaveType == LeaveTypeInt(empLeaveDefList[i].LeaveType)).ToList();
                        }
                        else
                        {
                            unproccessHrs = null;
                        }

                        
                        // emplvView[i] relies on exactly one Add per iteration. If an exception
                        // stops the loop, it is rethrown and no list is returned.
                        emplvView.Add(new EmployeesLeaveBalanceView());
                        emplvView[i].EmpCode = empLeaveDefList[i].EmpCode;
                        emplvView[i].idEmployeeLeave = empLeaveDefList[i].idEmployeeLeave;
                        emplvView[i].LeaveCode = empLeaveDefList[i].LeaveCode;
                        emplvView[i].LeaveType = empLeaveDefList[i].LeaveType;
                        emplvView[i].CostCode = empLeaveDefList[i].CostCode;
                        emplvView[i].PostEntDate = DateTime.ParseExact(postEntDate[i].ToString(), "yyyyMMdd", null);
                        emplvView[i].PostEntHours = Math.Round(postEntHours[i], 4);
                        emplvView[i].PostEntDays = Math.Round(postEntDays[i], 4);
                        emplvView[i].PostProDate = DateTime.ParseExact(postProDate[i].ToString(), "yyyyMMdd", null);
                        emplvView[i].PostProHours = Math.Round(postProHours[i], 4);
                        emplvView[i].PostProDays = Math.Round(postProDays[i], 4); 
                        // CurrentAccrualDate is parsed from postProDate, the same value used for
                        // PostProDate.
                        emplvView[i].CurrentAccrualDate = DateTime.ParseExact(postProDate[i].ToString(), "yyyyMMdd", null);
                        emplvView[i].CurrentAccrualHours = Math.Round(cuAccrualHrs[i], 4);
                        emplvView[i].PreEntHours = Math.Round(preEntHours[i], 4);
                        emplvView[i].PreEntDays = Math.Round(preEntDays[i], 4);
                        emplvView[i].Pre78EntHours = Math.Round(pre78EntHours[i], 4);
                        emplvView[i].Pre78EntDays = Math.Round(pre78EntDays[i], 4);
                        emplvView[i].FirstEntPeriod = empLeaveDefList[i].FirstEntPeriod;
                        // HoursPerDay stays unrounded and is the divisor for every Days figure
                        // below.
                        emplvView[i].HoursPerDay = hrsPerDay[i];
                        // PostEntHours and PostProHours on the definition must be set, because
                        // .Value throws on null. That would land in the general catch and be
                        // rethrown as an ApplicationException.
                        emplvView[i].DefPostEntHours = Math.Round(empLeaveDefList[i].PostEntHours.Value, 4);
                        // A definition PostEntHours of 38 at 7.6 hours a day gives 5 days; an
                        // hours-per-day of 0 or less gives 0.
                        emplvView[i].DefPostEntDays = (hrsPerDay[i] > 0) == true ? Math.Round(empLeaveDefList[i].PostEntHours.Value / hrsPerDay[i], 4) : 0;
                        emplvView[i].DefPostProHours = Math.Round(empLeaveDefList[i].PostProHours.Value, 4);
                        emplvView[i].DefPostProDays = (hrsPerDay[i] > 0) == true ? Math.Round(empLeaveDefList[i].PostProHours.Value / hrsPerDay[i], 4) : 0;
                        emplvView[i].Grant = empLeaveDefList[i].Grant;
                        emplvView[i].NonEntMet = empLeaveDefList[i].NonEntMet;
                        emplvView[i].SuspendEnt = empLeaveDefList[i].SuspendEnt;
                        emplvView[i].LeaveShifts = empLeaveDefList[i].LeaveShifts;
                        emplvView[i].NonEntMonths = empLeaveDefList[i].NonEntMonths;
                        emplvView[i].SuspendFrom = empLeaveDefList[i].SuspendFrom;
                        emplvView[i].SuspendTo = empLeaveDefList[i].SuspendTo;
                        emplvView[i].TakenDate = empLeaveDefList[i].TakenDate;
                        emplvView[i].TakenHours = empLeaveDefList[i].TakenHours;
                        // A null YTDLoading becomes 0.
                        emplvView[i].YTDLoading = empLeaveDefList[i].YTDLoading ?? 0;
                        // Unprocessed hours come from this row's own employee and type subset.
                        // GetLveHours is not wrapped in a try here, so a failure in it ends the
                        // call with ApplicationException.
                        if (unproccessHrs != null && unproccessHrs.Count > 0)
                        {
                            emplvView[i].UnprocessedHours = GetLveHours(session, unproccessHrs, LeaveTypeInt(empLeaveDefList[i].LeaveType), empLeaveDefList[i].LeaveCode);
                            // For example, 22.8 unprocessed hours at 7.6 hours a day give 3 days.
                            emplvView[i].UnprocessedDays = (emplvView[i].HoursPerDay > 0) == true ? Math.Round(emplvView[i].UnprocessedHours.Value / emplvView[i].HoursPerDay.Value, 4) : 0;
                              
                        }
                        else
                        {
                            // With no matching entries, or no list at all, the figures become zero
                            // rather than staying unset.
                            emplvView[i].UnprocessedHours = 0;
                            emplvView[i].UnprocessedDays = 0;
                        }
                    }
                    
                }
            }
            catch (ApplicationException err)
            {
                // Both handlers rethrow through HandleError, so no partial list is returned.
                HandleError(err);
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            // When the wrapper returned 0, this holds one view per input row, in input order.
            return emplvView;
        }
        #endregion

        #region HandleError
        /// <summary>
        /// Always throws, and every call site relies on that to leave the method. Only the message
        /// is kept, and the original exception is not attached as an inner exception.
        /// </summary>
        private void HandleError(Exception ex)
        {
            throw new ApplicationException(ex.Message);
        }
        #endregion

        #region GetErrMsg
        /// <summary>
        /// Gives text for the wrapper's result codes 1 to 8; any other code falls through to the
        /// default text.
        /// </summary>
        private static string GetErrMsg(int iResult)
        {
            switch (iResult)
            {
                case 1:
                    return "Unable to connect to payroll database";
                case 2:
                    return "Employee not found";
                case 3:
                    return "Unknown Error";
                case 4:
                    return "No Forecast Date supplied";
                case 5:
                    return "Payroll DB not Found";
                case 6:
                    return "Leave Code not found";
                case 7:
                    return "Employee Leave not Found";
                case 8:
                    return "Leave Type not valid";
                default:
                    return "Unknown error";
            }
        }
        #endregion

        #region LeaveType to int
        /// <summary>
        /// Exact, case-sensitive match of the leave type name to the integer sent to the wrapper
        /// and compared with EmployeeUnprocessedLeaveView.LeaveType. A null, empty or unknown name
        /// gives -1.
        /// </summary>
        public int LeaveTypeInt(string leaveType)
        {
            if (leaveType == "SickLeave")
                return 0;
            if (leaveType == "AnnualLeave")
                return 1;
            if (leaveType == "LongServiceLeave")
                return 2;
            if (leaveType == "OtherLeave")
                return 3;
            if (leaveType == "PublicHoliday")
                return 4;
            if (leaveType == "ExtraLeave")
                return 5;
            if (leaveType == "UserDefinedLeave")
                return 6;
            return -1;
        }
        #endregion

        /// <summary>
        /// Returns the unprocessed hours for one leave type, rounded to four places, or 0 when
        /// nothing matches. Only the first matching entry counts; later entries of the same type
        /// are not added.
        /// </summary>
        public double GetLveHours(ISession session, List<EmployeeUnprocessedLeaveView> empUnprocessedLve, int leaveType, string leaveCode)
        {
            double unprocessedHours = 0;
            // Type 6 is UserDefinedLeave in LeaveTypeInt, and every user-defined leave code shares
            // it, so the entry must also match the id the helper returns for leaveCode.
            if (leaveType == 6)
            {
                int udlId = Helper.GetUuserDefinedLeaveIdByLeaveCode(session, leaveCode);
                // A negative id leaves the result at 0 without searching the list.
                if (udlId >= 0)
                {
                    unprocessedHours = empUnprocessedLve.FirstOrDefault(eul => eul.LeaveType == leaveType && eul.UdlLeaveClassID == udlId)?.UnprocesedHours ?? 0;
                }
            }
            else
            {
                // Other types match on leave type alone.
                unprocessedHours = empUnprocessedLve.FirstOrDefault(eul => eul.LeaveType == leaveType)?.UnprocesedHours ?? 0;
            }

            // For example, 7.123456 becomes 7.1235.
            return Math.Round(unprocessedHours, 4);
        }
    }
}
