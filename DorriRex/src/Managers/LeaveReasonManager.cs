/*
 * Reads leave reasons from payroll tables with raw SQL on an NHibernate session and turns them
 * into LeaveReasonView objects. Each query turns a reason's numeric leave type into a type name
 * and, for some types, pulls the code and description of the linked record from one of four leave
 * tables. Three entry points share the injected session: a full list, a page chosen by row_number
 * with a separate count query, and a page chosen by OFFSET/FETCH with an optional reason-code
 * filter. Each result gets the session's payroll link token when that token parses as a GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorriRex.Entities;
using NHibernate;
using WebApiViewModels.ViewModels;
using WebUtils.Utils;
using DorriRex.Utils;

namespace DorriRex.Managers
{
    /// <summary>
    /// Holds no state besides the session, so every call queries the database again and returns new
    /// view objects.
    /// </summary>
    public class LeaveReasonManager
    {
        /// <summary>
        /// Supplied by the caller and never opened, closed or disposed here; every query and the
        /// token lookup run on it.
        /// </summary>
        private readonly ISession _session;
        private const string sqlExec = @"SELECT LR.idLeaveReason, 
                      LR.cCode AS [cLeaveReasonCode], 
                      LR.cDescription AS [cLeaveReasonDescription], 
                      CASE LR.iLeaveTypeID
                       WHEN 0 THEN 'SickLeave'
                       WHEN 1 THEN 'AnnualLeave'
                       WHEN 2 THEN 'LongServiceLeave'
                       WHEN 3 THEN 'OtherLeave'
                       WHEN 4 THEN 'PublicHoliday'
                       WHEN 5 THEN 'ExtraLeave'
                       WHEN 6 THEN 'UserDefinedLeave'
                      END AS [cLeaveType],
                      CASE LR.iLeaveTypeID 
                       WHEN 0 then SL.cCode
                       WHEN 1 then AL.cCode
                       WHEN 2 then LSL.cCode
                       WHEN 6 then UDL.cCode
                       ELSE NULL
                      END AS [cLeaveCode],
                      CASE LR.iLeaveTypeID 
                       WHEN 0 then SL.cDescription
                       WHEN 1 then AL.cDescription
                       WHEN 2 then LSL.cDescription
                       WHEN 6 then UDL.cDescription
                       ELSE NULL
                      END AS [cLeaveDescription]
                    FROM _iptblLeaveReasons LR
                    LEFT JOIN _iptblSickLeave SL ON SL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 0
                        LEFT JOIN _iptblAnnualLeave AL ON AL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 1
                        LEFT JOIN _iptblLongServiceLeave LSL ON LSL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 2
                        LEFT JOIN _iptblUserDefinedLeave UDL ON UDL.idLeave = LR.iLeaveClassID AND(LR.iLeaveTypeID = 3 OR LR.iLeaveTypeID = 4 OR LR.iLeaveTypeID = 5 OR LR.iLeaveTypeID = 6)
                        WHERE LR.iLeaveTypeID IS NOT NULL
                        ) AS [LeaveReasonView]
                        ) AS [LeaveReasonView]
                        WHERE [LeaveReasonView].[row_number] > 
                         CAST(((@page-1) * @pageSize) as varchar(9)) 
                             AND [LeaveReasonView].[row_number] <= CAST((@page * @pageSize) AS VARCHAR(9))
                             OR  cast(@pageSize as varchar(9)) = 0
                         ORDER BY [LeaveReasonView].[cLeaveType], [LeaveReasonView].[cLeaveReasonCode]

                        ";
        public LeaveReasonManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns every leave reason with a non-null leave type, unpaged, in the order the
        /// database returns them.
        /// </summary>
        public IEnumerable<LeaveReasonView> GetLeaveReasonsList()
        {
            // Read once before the query and reused for every row, so all rows carry the same
            // token.
            string payrollLinkToken = Helper.GetPayrollLinkToken(_session);
            // Each LEFT JOIN also tests the leave type, so only the table for that type can match.
            // Types 0, 1, 2 and 6 take code and description from the sick, annual, long service or
            // user-defined table. Types 3, 4 and 5 join the user-defined table but still get NULL
            // code and description from the CASE. A type outside 0 to 6 gets a NULL type name.
            IList<LeaveReason> leaveReasons = _session.CreateSQLQuery(@"SELECT LR.idLeaveReason, 
                      LR.cCode AS [cLeaveReasonCode], 
                      LR.cDescription AS [cLeaveReasonDescription], 
                      CASE LR.iLeaveTypeID
                       WHEN 0 THEN 'SickLeave'
                       WHEN 1 THEN 'AnnualLeave'
                       WHEN 2 THEN 'LongServiceLeave'
                       WHEN 3 THEN 'OtherLeave'
                       WHEN 4 THEN 'PublicHoliday'
                       WHEN 5 THEN 'ExtraLeave'
                       WHEN 6 THEN 'UserDefinedLeave'
                      END AS [cLeaveType],
                      CASE LR.iLeaveTypeID 
                       WHEN 0 then SL.cCode
                       WHEN 1 then AL.cCode
                       WHEN 2 then LSL.cCode
                       WHEN 6 then UDL.cCode
                       ELSE NULL
                      END AS [cLeaveCode],
                      CASE LR.iLeaveTypeID 
                       WHEN 0 then SL.cDescription
                       WHEN 1 then AL.cDescription
                       WHEN 2 then LSL.cDescription
                       WHEN 6 then UDL.cDescription
                       ELSE NULL
                      END AS [cLeaveDescription]
                    FROM _iptblLeaveReasons LR
                    LEFT JOIN _iptblSickLeave SL ON SL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 0
                        LEFT JOIN _iptblAnnualLeave AL ON AL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 1
                        LEFT JOIN _iptblLongServiceLeave LSL ON LSL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 2
                        LEFT JOIN _iptblUserDefinedLeave UDL ON UDL.idLeave = LR.iLeaveClassID AND(LR.iLeaveTypeID = 3 OR LR.iLeaveTypeID = 4 OR LR.iLeaveTypeID = 5 OR LR.iLeaveTypeID = 6)
                        WHERE LR.iLeaveTypeID IS NOT NULL
                        ").AddEntity(typeof(LeaveReason)).List<LeaveReason>();

            List<LeaveReasonView> leaveReasonViews = new List<LeaveReasonView>();

            // Copies entity fields one to one; the type name, leave code and description arrive
            // already resolved by the SQL.
            foreach (LeaveReason leaveReason in leaveReasons)
            {
                LeaveReasonView leaveReasonView = new LeaveReasonView
                {
                    LeaveReasonId = leaveReason.idLeaveReason,
                    LeaveReasonCode = leaveReason.LeaveReasonCode,
                    LeaveReasonDescription = leaveReason.LeaveReasonDescription,
                    LeaveType = leaveReason.LeaveType,
                    LeaveCode = leaveReason.LeaveCode,
                    LeaveDescription = leaveReason.LeaveDescription
                };

                // If the token is not a valid GUID, PayrollLinkToken stays at whatever
                // LeaveReasonView sets by default, and the row is still added.
                if (Guid.TryParse(payrollLinkToken, out Guid payrollLinkGuid))
                {
                    leaveReasonView.PayrollLinkToken = payrollLinkGuid;
                }

                leaveReasonViews.Add(leaveReasonView);
            }

            return leaveReasonViews;
        }

        /// <summary>
        /// page is 1-based. A pageSize of 0 returns all rows in one page, because the SQL filter
        /// treats zero as no limit.
        /// </summary>
        public PagedObject<LeaveReasonView> GetPagedLeaveReasonsList(int page = 1, int pageSize = 1000)
        {
            try
            {
                string payrollLinkToken = Helper.GetPayrollLinkToken(_session);

                // Counts with the same non-null type filter as the data query but without the
                // joins. The total is for the whole table and does not depend on page.
                IList<int> totalRecords = _session.CreateSQLQuery(@" SELECT COUNT(*) FROM _iptblLeaveReasons WHERE iLeaveTypeID IS NOT NULL").List<int>();

                // An empty result gives a total of 0 and does not throw.
                int TotalRecordCount = totalRecords.Count > 0 ? totalRecords[0] : 0;

                // The named parameters go into T-SQL variables, and row_number numbers rows by
                // type name and then reason code. AND binds tighter than OR, so a row passes when
                // its number is in the page range or when pageSize is 0. For page 2 and pageSize
                // 1000 that is rows 1001 to 2000. For page 1 it is rows 1 to 1000.
                IList<LeaveReason> leaveReasons = _session.CreateSQLQuery(@"
                    DECLARE @page int;
                    SET @page = :pPage;
                    DECLARE @pageSize int;
                    SET @pageSize = :pPageSize;
                    SELECT * FROM (SELECT *, row_number() OVER (ORDER BY [LeaveReasonView].[cLeaveType],
                        [LeaveReasonView].[cLeaveReasonCode] ASC) 
                    AS [row_number] FROM (

                    SELECT LR.idLeaveReason, 
                    LR.cCode AS [cLeaveReasonCode], 
                    LR.cDescription AS [cLeaveReasonDescription], 
                    CASE LR.iLeaveTypeID
                    WHEN 0 THEN 'SickLeave'
                    WHEN 1 THEN 'AnnualLeave'
                    WHEN 2 THEN 'LongServiceLeave'
                    WHEN 3 THEN 'OtherLeave'
                    WHEN 4 THEN 'PublicHoliday'
                    WHEN 5 THEN 'ExtraLeave'
                    WHEN 6 THEN 'UserDefinedLeave'
                    END AS [cLeaveType],
                    CASE LR.iLeaveTypeID 
                    WHEN 0 then SL.cCode
                    WHEN 1 then AL.cCode
                    WHEN 2 then LSL.cCode
                    WHEN 6 then UDL.cCode
                    ELSE NULL
                    END AS [cLeaveCode],
                    CASE LR.iLeaveTypeID 
                    WHEN 0 then SL.cDescription
                    WHEN 1 then AL.cDescription
                    WHEN 2 then LSL.cDescription
                    WHEN 6 then UDL.cDescription
                    ELSE NULL
                    END AS [cLeaveDescription]
                    FROM _iptblLeaveReasons LR
                    LEFT JOIN _iptblSickLeave SL ON SL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 0
                    LEFT JOIN _iptblAnnualLeave AL ON AL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 1
                    LEFT JOIN _iptblLongServiceLeave LSL ON LSL.idLeave = LR.iLeaveClassID AND LR.iLeaveTypeID = 2
                    LEFT JOIN _iptblUserDefinedLeave UDL ON UDL.idLeave = LR.iLeaveClassID AND(LR.iLeaveTypeID = 3 OR LR.iLeaveTypeID = 4 OR LR.iLeaveTypeID = 5 OR LR.iLeaveTypeID = 6)
                    WHERE LR.iLeaveTypeID IS NOT NULL
                    ) AS [LeaveReasonView]
                    ) AS [LeaveReasonView]
                    WHERE [LeaveReasonView].[row_number] > 
                       CAST(((@page-1) * @pageSize) AS varchar(9)) 
                       AND [LeaveReasonView].[row_number] <= CAST((@page * @pageSize) AS VARCHAR(9))
                       OR  cast(@pageSize as varchar(9)) = 0                    
                ").AddEntity(typeof(LeaveReason))
                    .SetParameter("pPage", page)
                    .SetParameter("pPageSize", pageSize)
                    .List<LeaveReason>();

                List<LeaveReasonView> leaveReasonViews = new List<LeaveReasonView>();

                // Same mapping as the unpaged list; the row_number column is not copied to the
                // view.
                foreach (LeaveReason leaveReason in leaveReasons)
                {
                    LeaveReasonView leaveReasonView = new LeaveReasonView
                    {
                        LeaveReasonId = leaveReason.idLeaveReason,
                        LeaveReasonCode = leaveReason.LeaveReasonCode,
                        LeaveReasonDescription = leaveReason.LeaveReasonDescription,
                        LeaveType = leaveReason.LeaveType,
                        LeaveCode = leaveReason.LeaveCode,
                        LeaveDescription = leaveReason.LeaveDescription
                    };

                    if (Guid.TryParse(payrollLinkToken, out Guid payrollLinkGuid))
                    {
                        leaveReasonView.PayrollLinkToken = payrollLinkGuid;
                    }

                    leaveReasonViews.Add(leaveReasonView);
                }

                // The unfiltered total goes with the page values as given, so the mapper can work
                // out page counts.
                return PagedListMapper.NHibernateListToPagedObject(leaveReasonViews, page, pageSize, TotalRecordCount);
            }
            catch (Exception ex)
            {

                // Wraps any failure, including a failed token lookup or count, in a plain
                // Exception. It keeps the original message text behind a prefix but does not
                // attach the original exception.
                throw new Exception("Get leave reasons: " + ex.Message);
            }
        }

        /// <summary>
        /// Paged by OFFSET/FETCH on SQL text from a resource, with an optional exact match on
        /// reason code. It maps rows straight onto LeaveReasonView, with no entity copy step.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public PagedObject<LeaveReasonView> GetPagedLeaveReasonsListExtended(int page = 1, int pageSize = 1000, string leaveReasonCode = null)
        {
            try
            {
                string payrollLinkToken = Helper.GetPayrollLinkToken(_session);

                // A null or empty code adds no filter; otherwise the code is bound as a parameter,
                // not put into the SQL text.
                string whereClause = "WHERE LR.iLeaveTypeID IS NOT NULL";
                if (!string.IsNullOrEmpty(leaveReasonCode))
                {
                    whereClause += " AND LR.cCode = :pLeaveReasonCode";
                }

                // Uses the alias LR so the same clause text works in this count and in the data
                // query.
                string countQuery = $"SELECT COUNT(*) FROM _iptblLeaveReasons LR {whereClause}";
                var countSqlQuery = _session.CreateSQLQuery(countQuery);
                if (!string.IsNullOrEmpty(leaveReasonCode))
                {
                    countSqlQuery.SetParameter("pLeaveReasonCode", leaveReasonCode);
                }

                IList<int> totalRecords = countSqlQuery.List<int>();
                int totalRecordCount = totalRecords.Count > 0 ? totalRecords[0] : 0;

                // page 3 with pageSize 50 gives offset 100, so rows 101 to 150 are fetched. There
                // is no zero-means-all case here as in GetPagedLeaveReasonsList.
                int Offset = (page - 1) * pageSize;
                string sql = ResourceHelper.PvAPILeaveReasonsLiveExtended;

                if (!string.IsNullOrEmpty(leaveReasonCode))
                {
                    // The filter only takes effect if the resource text holds this exact clause.
                    // The parameter is still bound below either way.
                    sql = sql.Replace("WHERE LR.iLeaveTypeID IS NOT NULL", "WHERE LR.iLeaveTypeID IS NOT NULL AND LR.cCode = :pLeaveReasonCode");
                }

                // OFFSET/FETCH needs an ORDER BY, so the resource text must not already end with
                // one. Its output must have LeaveType and LeaveReasonCode columns to sort on.
                sql += " ORDER BY LeaveType, LeaveReasonCode OFFSET :offset ROWS FETCH NEXT :pageSize ROWS ONLY";

                // The parameter names offset and pageSize must match the placeholders appended
                // just above.
                var sqlQuery = _session.CreateSQLQuery(sql)
                    .AddEntity(typeof(LeaveReasonView))
                    .SetParameter("offset", Offset)
                    .SetParameter("pageSize", pageSize);

                if (!string.IsNullOrEmpty(leaveReasonCode))
                {
                    sqlQuery.SetParameter("pLeaveReasonCode", leaveReasonCode);
                }

                IList<LeaveReasonView> leaveReasons = sqlQuery.List<LeaveReasonView>();

                // The token is set on these list items in place, and the same list is passed to
                // the mapper.
                var leaveReasonsList = leaveReasons.ToList();

                // The token is parsed once, outside the loop. If it is not a GUID, no row gets
                // one.
                if (Guid.TryParse(payrollLinkToken, out Guid payrollLinkGuid))
                {
                    foreach (var leaveReason in leaveReasonsList)
                    {
                        leaveReason.PayrollLinkToken = payrollLinkGuid;
                    }
                }

                return PagedListMapper.NHibernateListToPagedObject(leaveReasonsList, page, pageSize, totalRecordCount);
            }
            catch (Exception ex)
            {
                // Same wrapping as the plain paged method, with a different prefix so callers can
                // tell which query failed.
                throw new Exception($"Get extended leave reasons: {ex.Message}");
            }
        }
    }
}
