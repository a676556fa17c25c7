/*
 * Records when leave balances were picked up by an external application and reads leave balances
 * for export. A pick-up is either inserted as a new row or has its date updated, depending on
 * whether an existing pick-up id is supplied. Reading either runs one frequency-scoped query per
 * pay frequency returned with its period end, or a single whole-view query chosen by the
 * integration flag.
 */
namespace DorriRex.Managers
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using DorriRex.Utils;
	using NHibernate;
	using WebApiViewModels.PayrollViewModels;

	[ExcludeFromCodeCoverage]
	public class LeaveBalanceExportManager
    {
        private readonly ISession _session;

        public LeaveBalanceExportManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Computed once when the type is initialised and from local time, so it is 3650 days
        /// before that moment, not before each call.
        /// </summary>
        private static readonly DateTime MIN_DATE = DateTime.Now.Subtract(TimeSpan.FromDays(3650));

        public void InsertNewLeaveBalancesExported(int EmployeeId, int LeaveTypeId, int LeaveClassId, DateTime PickedUp, int ExternalAppLeavePickedUpId)
        {
            // An id of zero or below means no pick-up row exists yet. The first statement adds the
            // external-app row by its fixed name only if that name is missing, so the subquery in
            // the second insert has a row to read.
            if (ExternalAppLeavePickedUpId <= 0)
            {
                _ = this._session
                        .CreateSQLQuery(@"insert into [_iptblExternalApp] ([cExternalAppName])
                select 'ZalsaZo' where not exists(select 1 from[_iptblExternalApp] where[cExternalAppName] = 'ZalsaZo'); 
                insert into _iptblExternalAppLeavePickedUp([iEmployeeID], [iLeaveSource], [iLeaveType], [iLeaveClassID], [iExternalAppId], [dDatePickedUp])
                values
                (:pmEmployeeId, 5, :pmLeaveTypeId, :pmLeaveClassId, (select[idExternalApp] from [_iptblExternalApp] where [cExternalAppName] = 'ZalsaZo'), :pmDatePickedUp)")
                        .SetParameter("pmEmployeeId", EmployeeId)
                        .SetParameter("pmLeaveTypeId", LeaveTypeId)
                        .SetParameter("pmLeaveClassId", LeaveClassId)
                        .SetParameter("pmDatePickedUp", PickedUp)
                        .ExecuteUpdate();
            }
            else
            {
                // A positive id updates only the pick-up date of that row, and an id with no
                // matching row updates nothing.
                _ = this._session
                    .CreateSQLQuery(@"update _iptblExternalAppLeavePickedUp set dDatePickedUp = :pmDatePickedUp where idExternalAppLeavePickedUp = :pmExternalAppLeavePickedUpId")
                            .SetParameter("pmExternalAppLeavePickedUpId", ExternalAppLeavePickedUpId)
                            .SetParameter("pmDatePickedUp", PickedUp)
                            .ExecuteUpdate();
            }


        }

        public List<LeaveBalanceExportView> GetLeaveBalancesForExport(DateTime fromDate, bool SPMPInteg = false, bool? eopOnly = false)
        {
            // A null eopOnly counts as false. On the end-of-period path, each frequency's rows are
            // appended in the order Helper returns the frequencies. An empty or null frequency
            // list yields an empty list rather than null.
            if (eopOnly.HasValue && eopOnly.Value)
            {
                List<LeaveBalanceExportView> balances = new List<LeaveBalanceExportView>();

                List<Helper.FreqEop> frequencies = Helper.GetPayFrequenciesEop(_session);
                if (frequencies != null && frequencies.Any())
                {
                    foreach (Helper.FreqEop freq in frequencies)
                    {
                        string query = ResourceHelper.PvAPILeaveBalanceExportByFrequencyView;

                        var resultEntries = this._session
                        .CreateSQLQuery(query)
                        .AddEntity(typeof(LeaveBalanceExportView))
                        .SetParameter("pPayFrequencyId", freq.idPayFrequency)
                        .SetParameter("pPeriodEndProcessed", freq.PeriodEnd)
                        .List<LeaveBalanceExportView>();

                        balances.AddRange(resultEntries);
                    }
                }

                return balances;
            }

            if (fromDate < MIN_DATE)
            {
                fromDate = MIN_DATE;
            }

            var spQuery = ResourceHelper.PvAPILeaveBalanceExportView;
            // The integration view replaces the standard one, and neither query receives
            // parameters here.
            if (SPMPInteg)
            {
                spQuery = ResourceHelper.PvAPILeaveBalanceExportIntegView;
            }

            return this._session
                .CreateSQLQuery(spQuery)
                .AddEntity(typeof(LeaveBalanceExportView))
                .List<LeaveBalanceExportView>()
                .ToList();
        }
    }
}
