/*
 * Lists employee-code changes recorded in the audit table since a given date, giving each one's
 * new code, old code and update date.
 */
namespace DorriRex.Managers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using NHibernate;
	using WebApiViewModels.PayrollViewModels;

	public class EmployeeCodesManager
    {
        private readonly ISession _session;

        public EmployeeCodesManager(ISession session)
        {
            this._session = session;
        }

        public List<EmployeeCodeChangesView> GetEmployeeCodes(DateTime changedSince)
        {
            // Rows with a null old or new value, or a new value of '(Deleted)', are excluded.
            // row_number over the new code supplies the idEmployeeCodeChanges column, so the same
            // change may get a different number when the matching rows differ between calls.
            string query = $@"SELECT *, row_number() over (ORDER BY EmployeeCodeChangesView.EmpCode ASC) 
	                                AS [idEmployeeCodeChanges] FROM (
	                                select cNewValue as EmpCode, cOldValue as OldEmpCode, dUpdateDate as UpdateDate
		                                from _etblAudit 
	                                where cTableName = '_iptblEmployee' and cFieldName = 'cEmpCode' and cOldValue is not NULL 
                                        and cNewValue is not NULL and cNewValue <> '(Deleted)'
		                                and dUpdateDate >= :pChangedSince
                                ) AS EmployeeCodeChangesView";
            return this._session.CreateSQLQuery(query)
                .AddEntity(typeof(EmployeeCodeChangesView))
                .SetParameter("pChangedSince", changedSince)
                .List<EmployeeCodeChangesView>()
                .ToList();
        }
    }
}
