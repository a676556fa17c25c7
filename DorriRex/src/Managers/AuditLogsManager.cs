/*
 * Builds an employee's latest audited changes from a stored audit query, grouping them for the
 * response. Each raw row is filtered through AuditFieldMapping, and its old and new values are
 * translated by an AuditValueResolver that has been primed with all rows first. The row is then
 * placed either on the employee itself (top level or detail section) or under a sub-collection
 * keyed by the changed row's id. Superannuation contribution rows are regrouped under their fund
 * id, looked up in one call before the loop. Sub-collections and the detail section are created
 * only when a change lands in them.
 */
namespace DorriRex.Managers
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using NHibernate;
	using NHibernate.Transform;
	using WebApiViewModels.PayrollViewModels;
	using DorriRex.Utils;

	[ExcludeFromCodeCoverage]
	public class AuditLogsManager
    {
        private readonly ISession _session;

        public AuditLogsManager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Returns null when no employee id, cast to text, equals employeeId. Otherwise it returns
        /// a view whose Changes list is never null.
        /// </summary>
        public AuditLogLastChangesView GetLastChanges(string employeeId)
        {
            string totalCountQuery = "SELECT COUNT(*) FROM _iptblEmployee WHERE CAST(idEmployee AS VARCHAR) = :pEmployeeId";
            int totalCount = this._session.CreateSQLQuery(totalCountQuery).SetParameter("pEmployeeId", employeeId).UniqueResult<int>();
            if (totalCount == 0)
            {
                return null;
            }

            var employeeIdString = employeeId;
            // Conversion runs only after the existence check has returned, so it only sees a value
            // that matched an existing employee id as text.
            var employeeIdInt = Convert.ToInt32(employeeId);

            var spQuery = ResourceHelper.SpAPIAuditLogLastChangesView;
            // The scalar order here must match the positional indexes read in
            // AuditLogRawResultTransformer, which maps tuple slots and ignores aliases.
            IList<AuditLogRawResult> rawResults = this._session
                .CreateSQLQuery(spQuery)
                .AddScalar("ChangedBy", NHibernateUtil.String)
                .AddScalar("TableName", NHibernateUtil.String)
                .AddScalar("EntityId", NHibernateUtil.String)
                .AddScalar("Field", NHibernateUtil.String)
                .AddScalar("OldValue", NHibernateUtil.String)
                .AddScalar("NewValue", NHibernateUtil.String)
                .AddScalar("ChangedAt", NHibernateUtil.DateTime)
                .SetParameter("pIdEmployee", employeeIdString)
                .SetParameter("pIdEmployeeInt", employeeIdInt)
                .SetResultTransformer(new AuditLogRawResultTransformer())
                .List<AuditLogRawResult>();

            var response = new AuditLogLastChangesView
            {
                EmployeeId = employeeId,
                Changes = new List<AuditLogChangeView>(),
            };

            Dictionary<string, string> contribToFund =
                ResolveContributionFundIds(employeeIdInt, rawResults);
            var valueResolver = new AuditValueResolver(_session);
            // Prepare receives every row's table, field and both values before any Resolve call is
            // made in BuildChange.
            valueResolver.Prepare(rawResults.Select(r =>
                new AuditValueResolver.AuditValueEntry(r.TableName, r.Field, r.OldValue, r.NewValue)));
            foreach (AuditLogRawResult row in rawResults)
            {
                // Rows whose table and field have no camel-case name in AuditFieldMapping are left
                // out of the response altogether.
                if (!AuditFieldMapping.TryGetCamelCasePropertyName(row.TableName, row.Field, out var propertyName))
                {
                    continue;
                }

                AuditLogChangeView change = BuildChange(row, propertyName, valueResolver);

                if (row.TableName == "_iptblEmployee")
                {
                    ApplyEmployeeChange(response, row.Field, change);
                }
                else
                {
                    ApplySubtableChange(response, row, change, contribToFund);
                }
            }

            return response;
        }

        /// <summary>
        /// Translates both values through the resolver and labels ChangedAt as UTC without shifting
        /// its clock value.
        /// </summary>
        private static AuditLogChangeView BuildChange(
            AuditLogRawResult row,
            string propertyName,
            AuditValueResolver valueResolver)
        {
            return new AuditLogChangeView
            {
                ChangedBy = row.ChangedBy,
                Field = propertyName,
                OldValue = valueResolver.Resolve(row.TableName, row.Field, row.OldValue),
                NewValue = valueResolver.Resolve(row.TableName, row.Field, row.NewValue),
                ChangedAt = DateTime.SpecifyKind(row.ChangedAt, DateTimeKind.Utc),
            };
        }

        /// <summary>
        /// Fields that AuditFieldMapping does not mark as detail go straight into the top-level
        /// Changes. The rest go to EmployeeDetail, which is created on first use and so stays null
        /// when no detail field changed.
        /// </summary>
        private static void ApplyEmployeeChange(
            AuditLogLastChangesView response,
            string fieldName,
            AuditLogChangeView change)
        {
            if (!AuditFieldMapping.IsDetailField(fieldName))
            {
                response.Changes.Add(change);
                return;
            }

            if (response.EmployeeDetail == null)
            {
                response.EmployeeDetail = new AuditLogDetailChangesView
                {
                    Changes = new List<AuditLogChangeView>(),
                };
            }

            response.EmployeeDetail.Changes.Add(change);
        }

        private static void ApplySubtableChange(
            AuditLogLastChangesView response,
            AuditLogRawResult row,
            AuditLogChangeView change,
            IReadOnlyDictionary<string, string> contribToFund)
        {
            // Tables with no collection name are dropped silently, as are contribution rows whose
            // fund cannot be found.
            string collectionName = AuditFieldMapping.GetCollectionName(row.TableName);
            if (collectionName == null)
            {
                return;
            }

            if (!TryResolveGroupEntityId(row, contribToFund, out string groupEntityId))
            {
                return;
            }

            AddSubObjectChange(response, collectionName, groupEntityId, change);
        }

        /// <summary>
        /// Every table except contributions groups by its own EntityId, unchanged, while
        /// contribution rows group by the fund id found for their EntityId. A null EntityId is
        /// looked up as an empty key, and a missing or empty fund id returns false so the row is
        /// skipped.
        /// </summary>
        private static bool TryResolveGroupEntityId(
            AuditLogRawResult row,
            IReadOnlyDictionary<string, string> contribToFund,
            out string groupEntityId)
        {
            if (row.TableName != "_iptblEmployeeSuperContributions")
            {
                groupEntityId = row.EntityId;
                return true;
            }

            if (contribToFund.TryGetValue(row.EntityId ?? string.Empty, out groupEntityId)
                && !string.IsNullOrEmpty(groupEntityId))
            {
                return true;
            }

            groupEntityId = null;
            return false;
        }

        /// <summary>
        /// Collects the EntityId of each contribution row with a non-empty id and lets
        /// SuperContributionFundResolver map them to fund ids in one call. Repeated ids are passed
        /// as they occur.
        /// </summary>
        private Dictionary<string, string> ResolveContributionFundIds(
            int idEmployee,
            IList<AuditLogRawResult> rawResults)
        {
            IEnumerable<string> contributionIds = rawResults
                .Where(r => r.TableName == "_iptblEmployeeSuperContributions"
                            && !string.IsNullOrEmpty(r.EntityId))
                .Select(r => r.EntityId);
            return SuperContributionFundResolver.ResolveToFundIds(_session, idEmployee, contributionIds);
        }

        /// <summary>
        /// Creates the matching list on first use, so collections without changes stay null. A
        /// collection name not listed in the switch drops the change.
        /// </summary>
        private static void AddSubObjectChange(
            AuditLogLastChangesView response,
            string collectionName,
            string entityId,
            AuditLogChangeView change)
        {
            switch (collectionName)
            {
                case "employeeBanks":
                    response.EmployeeBanks = response.EmployeeBanks ?? new List<AuditLogSubObjectChangesView>();
                    AppendToSubObject(response.EmployeeBanks, entityId, change);
                    break;
                case "employeeLeaves":
                    response.EmployeeLeaves = response.EmployeeLeaves ?? new List<AuditLogSubObjectChangesView>();
                    AppendToSubObject(response.EmployeeLeaves, entityId, change);
                    break;
                case "employeeSuperConts":
                    response.EmployeeSuperConts = response.EmployeeSuperConts ?? new List<AuditLogSubObjectChangesView>();
                    AppendToSubObject(response.EmployeeSuperConts, entityId, change);
                    break;
                case "employeeEmails":
                    response.EmployeeEmails = response.EmployeeEmails ?? new List<AuditLogSubObjectChangesView>();
                    AppendToSubObject(response.EmployeeEmails, entityId, change);
                    break;
                case "employeeAddDeds":
                    response.EmployeeAddDeds = response.EmployeeAddDeds ?? new List<AuditLogSubObjectChangesView>();
                    AppendToSubObject(response.EmployeeAddDeds, entityId, change);
                    break;
                case "employeeAddRates":
                    response.EmployeeAddRates = response.EmployeeAddRates ?? new List<AuditLogSubObjectChangesView>();
                    AppendToSubObject(response.EmployeeAddRates, entityId, change);
                    break;
            }
        }

        private static void AppendToSubObject(
            List<AuditLogSubObjectChangesView> list,
            string entityId,
            AuditLogChangeView change)
        {
            // Looks up entries by EntityId one by one, so changes for the same entity share one
            // entry and entries keep the order in which each entity first appeared. For example,
            // rows for ids 7, 9, 7 give entry 7 with two changes, then entry 9 with one.
            AuditLogSubObjectChangesView existing = list.Find(e => e.EntityId == entityId);
            if (existing == null)
            {
                existing = new AuditLogSubObjectChangesView
                {
                    EntityId = entityId,
                    Changes = new List<AuditLogChangeView>()
                };
                list.Add(existing);
            }

            existing.Changes.Add(change);
        }

        /// <summary>
        /// Uses the same text-cast comparison as GetLastChanges and reports whether at least one
        /// employee matched.
        /// </summary>
        public bool EmployeeExists(string employeeId)
        {
            const string query =
                "SELECT COUNT(*) FROM _iptblEmployee WHERE CAST(idEmployee AS VARCHAR) = :pEmployeeId";
            int count = this._session
                .CreateSQLQuery(query)
                .SetParameter("pEmployeeId", employeeId)
                .UniqueResult<int>();
            return count > 0;
        }

        /// <summary>
        /// Holds one audit row as read, before mapping. Every column is kept as text except
        /// ChangedAt.
        /// </summary>
        internal sealed class AuditLogRawResult
        {
            public string ChangedBy { get; set; }

            public string TableName { get; set; }

            public string EntityId { get; set; }

            public string Field { get; set; }

            public string OldValue { get; set; }

            public string NewValue { get; set; }

            public DateTime ChangedAt { get; set; }
        }

        internal sealed class AuditLogRawResultTransformer : IResultTransformer
        {
            /// <summary>
            /// Reads tuple slots by position in the AddScalar order and ignores aliases. A null
            /// ChangedAt becomes DateTime.MinValue.
            /// </summary>
            public object TransformTuple(object[] tuple, string[] aliases)
            {
                return new AuditLogRawResult
                {
                    ChangedBy = tuple[0] as string,
                    TableName = tuple[1] as string,
                    EntityId = tuple[2] as string,
                    Field = tuple[3] as string,
                    OldValue = tuple[4] as string,
                    NewValue = tuple[5] as string,
                    ChangedAt = tuple[6] == null ? default(DateTime) : (DateTime)tuple[6],
                };
            }

            /// <summary>
            /// The list is returned as is because each tuple has already been turned into an
            /// AuditLogRawResult.
            /// </summary>
            public System.Collections.IList TransformList(System.Collections.IList collection)
            {
                return collection;
            }
        }
    }
}
