/*
 * Totals one employee's working hours and working days between two dates, excluding public
 * holidays, in a single SQL batch. The batch first resolves the employee ID, then sums the rows of
 * _ipfnGetEmployeeWorkPatternDays. The result row is read by position and converted to
 * EmployeeWorkDaysView.
 */
using NHibernate;
using NHibernate.Linq;
using NHibernate.Util;
using System;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Managers
{
    public class WorkDaysManager
    {
        private readonly ISession _session;

        public WorkDaysManager(ISession session)
        {
            _session = session;
        }

        public EmployeeWorkDaysView GetEmpWorkDays(string empCode, DateTime startDate, DateTime endDate)
        {
            // @empId stays 0 unless the employee code joins through to a work pattern, so an
            // employee without one reads as ID 0. SUM is wrapped in ISNULL so an empty range gives
            // 0 hours.
            var workDaysView = _session.CreateSQLQuery(
                @"DECLARE @empId int

                SELECT @empId = 0

                SELECT @empId = idEmployee
                FROM _iptblEmployee E
                JOIN _iptblEmployeeWorkPattern_TD EPTD ON EPTD.iEmployeeID = E.idEmployee
                JOIN _iptblWorkPattern WP ON WP.idWorkPattern = EPTD.iWorkPatternID
                JOIN _iptblWorkPattern_TD WPTD ON WPTD.iWorkPatternID = WP.idWorkPattern
                WHERE   E.cEmpCode = :pEmpCode

                SELECT @empId AS [EmpId],
                :pEmpCode AS [EmpCode],
	                convert(decimal(10,4), ROUND(isnull(SUM(fHours), 0), 4)) AS [Hours],
                COUNT(bWorkDay) AS [Days]
                  FROM
                  _ipfnGetEmployeeWorkPatternDays(@empId, :pStartDate,
                  :pEndDate, 0)
                   WHERE   bWorkDay = 1 AND bPublicHoliday = 0 ")
                .SetParameter("pEmpCode", empCode)
                .SetParameter("pStartDate", startDate)
                .SetParameter("pEndDate", endDate)
                .List()
                .FirstOrNull();
            
            // ID 0 means no employee with a work pattern was found, so null is returned instead of
            // zero totals.
            if ((int?)((object[])workDaysView)[0] == 0)
            {
                return null;
            }

            return new EmployeeWorkDaysView
            {
                EmpCode = (string)((object[])workDaysView)[1],
                Hours = (double?)(decimal?)((object[])workDaysView)[2],
                Days = (int?)((object[])workDaysView)[3] == null ? (double?)null : (double)((int?)((object[])workDaysView)[3])
            };
        }
    }
}
