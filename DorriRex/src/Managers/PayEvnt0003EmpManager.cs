using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Read-only access to the employee rows of one PayEvnt0003 event.
    /// </summary>
    public class PayEvnt0003EmpManager
    {
        private readonly ISession _session;

        public PayEvnt0003EmpManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0003Emp data based on the ID from PayEvnt0003 table
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public PayEvnt0003EmpView GetPayEvnt0003EmpDetails(int idPayEvnt)
        {
            var query = ResourceHelper.PvAPIPayEvnt0003Emp;

            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0003EmpView))
                .SetParameter("piPayEvntID", idPayEvnt)
                .List<PayEvnt0003EmpView>();

            // Returns null when the event has no employees.
            if (!resultList.Any())
            {
                return null;
            }

            // Only the first employee row is returned; its order depends on the resource query.
            return resultList.First();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0003Emp data list based on the ID from PayEvnt0003 table
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public List<PayEvnt0003EmpView> GetPayEvnt0003EmpList(int idPayEvnt)
        {
            var query = ResourceHelper.PvAPIPayEvnt0003Emp;

            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0003EmpView))
                .SetParameter("piPayEvntID", idPayEvnt)
                .List<PayEvnt0003EmpView>()
                .ToList();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0003Emp data based on the ID from PayEvnt0003 table
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public PayEvnt0003EmpView GetPayEvnt0003EmpByLocation(int idPayEvnt, int position)
        {
            // Positions come from an ebms message where the first employee sits at 2, so 0, 1 and
            // negatives are rejected before any query runs.
            if (position <= 1)
            {
                // A plain Exception is thrown, so callers cannot tell this case from other
                // failures by type.
                throw new Exception($"position must be the location from ebms message, which starts at 2");
            }

            var query = ResourceHelper.PvAPIPayEvnt0003EmpByLocation;
            // The query row number is one less than the message position: position 2 asks for row
            // 1.
            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0003EmpView))
                .SetParameter("piPayEvntID", idPayEvnt)
                .SetParameter("piRow", position - 1)
                .List<PayEvnt0003EmpView>();

            // A position past the last employee gives no rows and so returns null.
            if (resultList.Count == 0)
            {
                return null;
            }

            // The result is copied to a list only to index it; the first row is taken.
            var result = resultList.ToList();

            return result[0];
        }
    }
}
