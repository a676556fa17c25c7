/*
 * Reads pay-rate changes recorded against employee rows in _iptblEmployeeChange and returns them
 * paged by employee, each employee carrying a newest-first list of effective dates with the rate
 * fields changed on each date. GetPayRateHistory starts from three SQL strings that share one
 * WHERE clause, appends the same optional filters to each, then runs a distinct-employee count, a
 * page of employee IDs, and finally the detail rows for only those IDs. Parameter binding must
 * mirror the filter text, so ApplyOptionalFilters and SetOptionalParameters test the same
 * conditions. The flat rows are then grouped in memory by employee and by effective date, and each
 * date's end date is derived from the next newer date.
 */
namespace DorriRex.Managers
{
    using DorriRex.Utils;
    using NHibernate;
    using NHibernate.Transform;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WebApiViewModels.PayrollViewModels;
    using WebApiViewModels.SbrViewModels;
    using WebUtils.Utils;

    /// <summary>Raw SQL result row for a pay-rate change.</summary>
    [ExcludeFromCodeCoverage]
    internal class PayRateChangeRowDto
    {
        /// <summary>Primary key from <c>_iptblEmployeeChange</c>.</summary>
        public int EmployeeChangeId { get; set; }

        /// <summary>Employee identifier.</summary>
        public int EmployeeId { get; set; }

        /// <summary>Employee code.</summary>
        public string EmpCode { get; set; }

        /// <summary>Name of the payroll field that was changed.</summary>
        public string FieldName { get; set; }

        /// <summary>Value assigned to the field.</summary>
        public string NewValue { get; set; }

        /// <summary>Date the change is effective from.</summary>
        public DateTime EffectiveDate { get; set; }

        /// <summary>Reason for the change.</summary>
        public string Reason { get; set; }

        /// <summary>When the change record was created.</summary>
        public DateTime? ChangedDate { get; set; }

        /// <summary>Agent who made the change.</summary>
        public string ChangedBy { get; set; }

        /// <summary>Agent identifier into <c>_iptblAgent</c>.</summary>
        public int? AgentId { get; set; }
    }

    /// <summary>Manager for pay rate history from _iptblEmployeeChange.</summary>
    [ExcludeFromCodeCoverage]
    public class PayRateHistoryManager
    {
        /// <summary>
        /// The only per-instance state; every query in a call runs on this session.
        /// </summary>
        private readonly ISession _session;

        /// <summary>
        /// These seven names are also the only ones BuildRateChanges maps, so a name added here
        /// without a matching switch case is fetched but dropped.
        /// </summary>
        private static readonly string FieldsClause =
            "('fYearlySalary', 'fAutoPayAmount', 'fNormalRate', 'fTimeHalfRate', 'fDoubleRate', 'fOtherRate', 'fAwardRate')";

        /// <summary>
        /// Counts employees rather than change rows, because the page unit is an employee; each
        /// base ends in a WHERE clause so filters can be appended with AND.
        /// </summary>
        private static readonly string CountSqlBase =
            "SELECT COUNT(DISTINCT iEmployeeID) " +
            "FROM _iptblEmployeeChange ec " +
            "INNER JOIN _iptblEmployee e ON ec.iEmployeeID = e.idEmployee " +
            "WHERE ec.cTableName = '_iptblEmployee' " +
            $"AND ec.cFieldName IN {FieldsClause}";

        /// <summary>
        /// Distinct IDs only; the ordering and OFFSET/FETCH are appended per call.
        /// </summary>
        private static readonly string IdsSqlBase =
            "SELECT DISTINCT iEmployeeID " +
            "FROM _iptblEmployeeChange ec " +
            "INNER JOIN _iptblEmployee e ON ec.iEmployeeID = e.idEmployee " +
            "WHERE ec.cTableName = '_iptblEmployee' " +
            $"AND ec.cFieldName IN {FieldsClause}";

        /// <summary>
        /// The column aliases must equal the property names of PayRateChangeRowDto, since the
        /// alias-to-bean transformer maps by name.
        /// </summary>
        private static readonly string DataSqlBase =
            "SELECT " +
            "    ec.idEmployeeChange AS EmployeeChangeId, " +
            "    ec.iEmployeeID     AS EmployeeId, " +
            "    e.cEmpCode         AS EmpCode, " +
            "    ec.cFieldName      AS FieldName, " +
            "    ec.cNewValue       AS NewValue, " +
            "    ec.dEffective      AS EffectiveDate, " +
            "    ec.cReason         AS Reason, " +
            "    ec.dChanged        AS ChangedDate, " +
            "    ec.cAgent          AS ChangedBy, " +
            "    ec.iAgentID        AS AgentId " +
            "FROM _iptblEmployeeChange ec " +
            "INNER JOIN _iptblEmployee e ON ec.iEmployeeID = e.idEmployee " +
            "WHERE ec.cTableName = '_iptblEmployee' " +
            $"AND ec.cFieldName IN {FieldsClause}";

        public PayRateHistoryManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Returns paginated pay rate history grouped by EmployeeID.
        ///   1. Uses COUNT(DISTINCT iEmployeeID) scoped to the filtered results
        ///   2. Applies pagination at the employee level independently of rate rows.
        /// </summary>
        public PagedObject<PayRateHistoryView> GetPayRateHistory(int page, int pageSize,
            string employeeCode = null,
            DateTime? effectiveFrom = null,
            DateTime? effectiveTo = null)
        {
            // Locals are extended with +=, which builds new strings, so the static bases stay
            // unchanged between calls.
            string countSql = CountSqlBase;
            string idsSql = IdsSqlBase;
            string dataSql = DataSqlBase;

            ApplyOptionalFilters(ref countSql, ref idsSql, ref dataSql,
                employeeCode, effectiveFrom, effectiveTo);

            // Uses the same filters as the ID query, so the total matches the employees that
            // paging walks through.
            int totalCount = ExecuteCount(countSql, employeeCode, effectiveFrom, effectiveTo);

            // For example, page 3 with pageSize 20 gives offset 40, skipping the first 40 employee
            // IDs.
            int offset = (page - 1) * pageSize;
            // The ORDER BY fixes which employees fall on each page and is required by
            // OFFSET/FETCH.
            idsSql += " ORDER BY iEmployeeID OFFSET :offset ROWS FETCH NEXT :pageSize ROWS ONLY";

            List<int> pagedEmployeeIds = ExecuteEmployeeIds(idsSql, offset, pageSize,
                employeeCode, effectiveFrom, effectiveTo);

            // Skips the detail query when the page is empty, so it never runs with an empty IN
            // list; a page past the end still reports the real total.
            if (!pagedEmployeeIds.Any())
            {
                return PagedListMapper.NHibernateListToPagedObject(new List<PayRateHistoryView>(),
                    page, pageSize, totalCount);
            }

            // Rows come back grouped by ascending employee ID, so the in-memory grouping keeps
            // that employee order; within an employee the date order is re-sorted later anyway.
            dataSql += " AND ec.iEmployeeID IN (:employeeIds) ORDER BY ec.iEmployeeID, ec.dEffective DESC, ec.cFieldName";

            // The detail query repeats the filters, so a paged employee shows only the changes
            // inside the requested date range, not their whole history.
            List<PayRateHistoryView> paginatedHistory = BuildHistory(
                ExecuteDataRows(dataSql, pagedEmployeeIds, employeeCode, effectiveFrom, effectiveTo));

            return PagedListMapper.NHibernateListToPagedObject(paginatedHistory, page,
                pageSize, totalCount);
        }

        /// <summary>
        /// Appends each condition to all three strings in the same order; placeholders added here
        /// must be bound by SetOptionalParameters.
        /// </summary>
        private static void ApplyOptionalFilters(ref string countSql, ref string idsSql, ref string dataSql,
            string employeeCode, DateTime? effectiveFrom, DateTime? effectiveTo)
        {
            if (!string.IsNullOrEmpty(employeeCode))
            {
                countSql += " AND e.cEmpCode = :employeeCode";
                idsSql += " AND e.cEmpCode = :employeeCode";
                dataSql += " AND e.cEmpCode = :employeeCode";
            }
            if (effectiveFrom.HasValue)
            {
                countSql += " AND ec.dEffective >= :effectiveFrom";
                idsSql += " AND ec.dEffective >= :effectiveFrom";
                dataSql += " AND ec.dEffective >= :effectiveFrom";
            }
            if (effectiveTo.HasValue)
            {
                countSql += " AND ec.dEffective <= :effectiveTo";
                idsSql += " AND ec.dEffective <= :effectiveTo";
                dataSql += " AND ec.dEffective <= :effectiveTo";
            }
        }

        /// <summary>
        /// Convert.ToInt32 accepts whichever numeric type the driver returns for COUNT.
        /// </summary>
        private int ExecuteCount(string countSql, string employeeCode, DateTime? effectiveFrom, DateTime? effectiveTo)
        {
            ISQLQuery query = this._session.CreateSQLQuery(countSql);
            SetOptionalParameters(query, employeeCode, effectiveFrom, effectiveTo);
            return Convert.ToInt32(query.UniqueResult());
        }

        /// <summary>
        /// The query selects one column, so each result is the employee ID itself.
        /// </summary>
        private List<int> ExecuteEmployeeIds(string sql, int offset, int pageSize,
            string employeeCode, DateTime? effectiveFrom, DateTime? effectiveTo)
        {
            IQuery query = this._session.CreateSQLQuery(sql)
                .SetParameter("offset", offset)
                .SetParameter("pageSize", pageSize);
            SetOptionalParameters(query, employeeCode, effectiveFrom, effectiveTo);
            return query.List<int>().ToList();
        }

        /// <summary>
        /// SetParameterList expands :employeeIds into one bound value per ID in the page.
        /// </summary>
        private IList<PayRateChangeRowDto> ExecuteDataRows(string sql, IList<int> employeeIds,
            string employeeCode, DateTime? effectiveFrom, DateTime? effectiveTo)
        {
            IQuery query = this._session.CreateSQLQuery(sql)
                .AddScalar("EmployeeChangeId", NHibernateUtil.Int32)
                .AddScalar("EmployeeId", NHibernateUtil.Int32)
                .AddScalar("EmpCode", NHibernateUtil.String)
                .AddScalar("FieldName", NHibernateUtil.String)
                .AddScalar("NewValue", NHibernateUtil.String)
                .AddScalar("EffectiveDate", NHibernateUtil.DateTime)
                .AddScalar("Reason", NHibernateUtil.String)
                .AddScalar("ChangedDate", NHibernateUtil.DateTime)
                .AddScalar("ChangedBy", NHibernateUtil.String)
                .AddScalar("AgentId", NHibernateUtil.Int32)
                .SetResultTransformer(Transformers.AliasToBean<PayRateChangeRowDto>())
                .SetParameterList("employeeIds", employeeIds);
            SetOptionalParameters(query, employeeCode, effectiveFrom, effectiveTo);
            return query.List<PayRateChangeRowDto>();
        }

        /// <summary>
        /// Binds a value only when ApplyOptionalFilters added its placeholder; both skip a null or
        /// empty employee code and a missing date.
        /// </summary>
        private static void SetOptionalParameters(IQuery query,
            string employeeCode, DateTime? effectiveFrom, DateTime? effectiveTo)
        {
            if (!string.IsNullOrEmpty(employeeCode))
                query.SetParameter("employeeCode", employeeCode);
            if (effectiveFrom.HasValue)
                query.SetParameter("effectiveFrom", effectiveFrom.Value);
            if (effectiveTo.HasValue)
                query.SetParameter("effectiveTo", effectiveTo.Value);
        }

        /// <summary>
        /// Groups flat rows (one per change record / field) into the nested
        /// EmployeeId → EffectiveDate → RateField shape.
        /// </summary>
        private static List<PayRateHistoryView> BuildHistory(IList<PayRateChangeRowDto> rows)
        {
            // GroupBy keeps first-appearance order, so employees come out in the SQL order of
            // ascending employee ID.
            return rows
                .GroupBy(row => new { row.EmployeeId, row.EmpCode })
                .Select(empGroup => new PayRateHistoryView
                {
                    IdEmployee = empGroup.Key.EmployeeId,
                    EmpCode = empGroup.Key.EmpCode,
                    PayRateHistory = BuildHistoryItems(empGroup)
                })
                .ToList();
        }

        private static List<PayRateHistoryItemView> BuildHistoryItems(
            IGrouping<dynamic, PayRateChangeRowDto> empGroup)
        {
            // Groups on the full DateTime, so two changes on the same day with different times
            // form separate entries; newest comes first.
            List<IGrouping<DateTime, PayRateChangeRowDto>> dateGroups = empGroup
                .GroupBy(row => row.EffectiveDate)
                .OrderByDescending(g => g.Key)
                .ToList();

            var items = new List<PayRateHistoryItemView>();

            for (int i = 0; i < dateGroups.Count; i++)
            {
                var dateGroup = dateGroups[i];
                // With the list sorted newest first, the entry at i - 1 is the next newer
                // effective date, and the first entry has none.
                var nextDateGroup = i > 0 ? dateGroups[i - 1] : null;
                DateTime effectiveDate = dateGroup.Key;
                // An entry ends the day before the next newer one takes effect, so if that is the
                // 10th this one ends on the 9th; the newest entry gets a null, open end.
                DateTime? endDate = nextDateGroup?.Key.AddDays(-1);
                (string changedBy, DateTime? changedDate, string reason) = GetChangeMetadata(dateGroup);
                // Built from every row sharing this exact effective date.
                PayRateChangesView payRateChanges = BuildRateChanges(dateGroup);

                // A missing change date is reported as DateTime.MinValue rather than null.
                items.Add(new PayRateHistoryItemView
                {
                    EffectiveDate = effectiveDate,
                    EndDate = endDate,
                    PayRateChanges = payRateChanges,
                    ChangeMetadata = new ChangeMetadataView
                    {
                        ChangedBy = changedBy,
                        ChangedDate = changedDate ?? DateTime.MinValue,
                        Reason = reason
                    }
                });
            }

            return items;
        }

        private static (string ChangedBy, DateTime? ChangedDate, string Reason) GetChangeMetadata(
            IEnumerable<PayRateChangeRowDto> rows)
        {
            // Metadata comes from the first row of the date group only; given the SQL ordering
            // that is the row whose field name sorts first, and the other rows' agent and reason
            // are not shown.
            PayRateChangeRowDto first = rows.FirstOrDefault();
            return (first?.ChangedBy, first?.ChangedDate, first?.Reason);
        }

        private static PayRateChangesView BuildRateChanges(IEnumerable<PayRateChangeRowDto> rows)
        {
            var changes = new PayRateChangesView();

            // If one field has two rows on the same date, the later row overwrites the earlier
            // one.
            foreach (PayRateChangeRowDto row in rows)
            {
                var rateValue = new RateValueView
                {
                    Value = row.NewValue,
                    ChangeId = row.EmployeeChangeId.ToString()
                };

                // Field names without a case leave every property unset; the IN filter already
                // limits rows to these seven names.
                switch (row.FieldName)
                {
                    case "fYearlySalary":   changes.YearlySalary   = rateValue; break;
                    case "fAutoPayAmount":  changes.AutoPayAmount  = rateValue; break;
                    case "fNormalRate":     changes.NormalRate     = rateValue; break;
                    case "fTimeHalfRate":   changes.TimeHalfRate   = rateValue; break;
                    case "fDoubleRate":     changes.DoubleRate     = rateValue; break;
                    case "fOtherRate":      changes.OtherRate      = rateValue; break;
                    case "fAwardRate":      changes.AwardRate      = rateValue; break;
                }
            }

            return changes;
        }
    }
}
