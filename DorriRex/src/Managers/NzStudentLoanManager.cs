/*
 * Reads one employee's New Zealand tax rate and student loan settings by employee code, using a
 * raw SQL query whose columns are mapped onto NzStudentLoanView.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Managers
{
    public class NzStudentLoanManager
    {
        private readonly ISession _session;

        public NzStudentLoanManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Gets the nz student loan.
        /// </summary>
        /// <param name="empCode">The emp code.</param>
        /// <returns>NzStudentLoanView.</returns>
        public NzStudentLoanView GetNzStudentLoanMgr(string empCode)
        {
            // idEmployee is aliased to idNzStudentLoan so the mapped view gets its identifier. The
            // CASE turns iNZStudentLoanBORType 1 into 'Percentage' and 0 into 'Amount', and any
            // other value, NULL included, into an empty string.
            var nzStudentLoanView = _session.CreateSQLQuery(
            @"SELECT	idEmployee as idNzStudentLoan,
		                                cEmpCode,
		                                fNZTaxRate,
		                                bNZStudentLoanBOR, 
		                                bNZStudentLoanCIR, 
		                                fNZStudentLoanBORTaxRate,
		                                fNZStudentLoanCIRTaxRate,
	                                CASE WHEN iNZStudentLoanBORType = 1 THEN 'Percentage'
		                                WHEN iNZStudentLoanBORType = 0 THEN 'Amount'
		                                ELSE '' 
	                                END AS cNZStudentLoanBORType		
                                from _iptblEmployee
                                where cEmpCode = :pEmpCode")
                                        .AddEntity(typeof(NzStudentLoanView))
                                        .SetParameter("pEmpCode", empCode)
                                        .List<NzStudentLoanView>().FirstOrDefault();
            // FirstOrDefault gives the first row when several employees share the code and null
            // when none match, so callers get null for an unknown code.
            if (nzStudentLoanView == null)
            {
                return null;
            }

            return nzStudentLoanView;
        }
    }
}
