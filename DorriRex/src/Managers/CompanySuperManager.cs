/*
 * Reads each payroll company together with its default super fund through one native SQL query and
 * returns them as CompanyDefaultSuperView rows. The caller supplies the NHibernate session, which
 * this manager uses but never opens or closes.
 */
using System.Collections.Generic;
using NHibernate;
using WebApiViewModels.PayrollViewModels;
using System.Linq;

namespace DorriRex.Managers
{
    public class CompanySuperManager
    {
        private readonly ISession _session;

        public CompanySuperManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the company default super fund.
        /// </summary>
        /// <returns></returns>
        public List<CompanyDefaultSuperView> GetCompanyDefSuperFund()
        {
            // The inner join drops payer groups whose default fund id matches no fund row.
            // row_number numbers the rows by company code, so codes A, B, C get 1, 2, 3, and the
            // numbers shift when companies are added.
            var query = @"SELECT *, row_number() over (ORDER BY CompanySuperView.PayrollCompanyCode ASC) 
	                            AS [IdCompanyDefaultSuper] FROM (
	                            select 
		                            PG.cCode AS [PayrollCompanyCode], 
                                    PG.cPayerName AS [PayrollCompanyName], 
		                            SF.cCode AS [DefaultSuperFundCode], 
		                            SF.cFundName AS [DefaultSuperFundName], 
		                            SF.cUSI AS [USI]
	                            FROM _iptblPayerGroups PG
	                            JOIN _iptblSuperFund SF ON SF.idSuperFund = PG.iDefaultSuperFundID
                            ) AS [CompanySuperView]";
            
            var results = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(CompanyDefaultSuperView))
                .List<CompanyDefaultSuperView>();

            return results.ToList();
        }
    }
}
