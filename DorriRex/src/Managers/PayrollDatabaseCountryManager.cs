/*
 * Reads the Country column from the Defaults table through the caller's NHibernate session and
 * returns it as a string.
 */
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Managers
{
    public class PayrollDatabaseCountryManager
    {
        private readonly ISession _session;

        public PayrollDatabaseCountryManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the payroll database country
        /// </summary>
        public string GetPayrollCountry()
        {
            var query = "select Country from Defaults";
            
            // FirstOrDefault keeps only the first row and gives null on an empty table. The check
            // below turns null into string.Empty, so callers never get null.
            var payrollCountry = _session
                .CreateSQLQuery(query)
                .List<string>().FirstOrDefault();

            if(!string.IsNullOrEmpty(payrollCountry))
            {
                return payrollCountry;
            }

            return string.Empty;
        }
    }
}
