/*
 * Fetches the payroll company details for a TFN declaration with a SQL query taken from
 * ResourceHelper, mapping rows onto Tfnd0003PayrollCompanyView.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;
using static DorriRex.Utils.ResourceHelper;

namespace DorriRex.Managers
{
    public class Tfnd0003PayrollCompanyManager
    {
        private readonly ISession _session;

        public Tfnd0003PayrollCompanyManager(ISession session)
        {
            _session = session;
        }

        /// <summary>Get the payroll company of a TFN declaration</summary>
        /// <param name="idPayrollCompany">Unique Identifier</param>
        /// <returns>Tfnd0003PayrollCompanyView</returns>
        public Tfnd0003PayrollCompanyView GetTfnd003PayrollCompanyDetails(int idPayrollCompany)
        {
            // The resource query must declare the pPayrollCompanyID parameter, because it is bound
            // by that name below.
            string sqlQuery = PvAPITfnd0003PayrollCompanyView;

            IList<Tfnd0003PayrollCompanyView> TfndPayrollCompanyView = _session.CreateSQLQuery(sqlQuery)
                .AddEntity(typeof(Tfnd0003PayrollCompanyView))
                .SetParameter("pPayrollCompanyID", idPayrollCompany)
                .List<Tfnd0003PayrollCompanyView>();

            // No match returns null; with several rows, only the first, in whatever order the
            // query yields them, is returned.
            if (!TfndPayrollCompanyView.Any())
            {
                return null;
            }
            else
            {
                return TfndPayrollCompanyView.First();
            }
        }
    }
}
