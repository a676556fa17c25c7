/*
 * Returns the number of rows in the company table, running a raw SQL count through the caller's
 * NHibernate session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using WebApiViewModels.FenteVikPayrollViewModels;
using WebApiViewModels.PayrollViewModels;
using NHibernate.Type;

namespace EvlaVo.Managers
{
    public class WeCompanyManager
    {
        private readonly ISession _session;
        public WeCompanyManager(ISession session)
        {
            _session = session;
        }

        public int WeCompanyCount()
        {
            try
            {
                
                IList<int> list = this._session.CreateSQLQuery(@"SELECT COUNT(*) AS [Count] from company ").List<int>();

                // COUNT(*) yields one row, so its value is returned; an empty result list falls
                // back to 0.
                return list.Count > 0 ? list[0] : 0;
            }
            catch (Exception e)
            {
                // Only the message is written to the console, and the bare throw passes the
                // original exception on with its stack trace intact.
                Console.Write(e.Message);
                throw;
            }
        }

    }
}
