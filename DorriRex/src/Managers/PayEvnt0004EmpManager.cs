using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Read-only access to the employee rows of one PayEvnt0004 event.
    /// </summary>
    public class PayEvnt0004EmpManager
    {
        private readonly ISession _session;

        public PayEvnt0004EmpManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004Emp data based on the ID from PayEvnt0004 table
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public PayEvnt0004EmpView GetPayEvnt0004EmpDetails(int idPayEvnt)
        {
            // The parameter is piStp2PayEvntID, unlike piPayEvntID used by PayEvnt0003.
            var query = ResourceHelper.PvAPIPayEvnt0004Emp;

            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpView))
                .SetParameter("piStp2PayEvntID", idPayEvnt)
                .List<PayEvnt0004EmpView>();

            // Returns null when the event has no employees.
            if (!resultList.Any())
            {
                return null;
            }

            // Only the first employee row is returned; its order depends on the resource query.
            return resultList.First();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004Emp data based on the ID from PayEvnt0004 table
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public List<PayEvnt0004EmpView> GetPayEvnt0004EmpList(int idPayEvnt)
        {
            var query = ResourceHelper.PvAPIPayEvnt0004Emp;

            // An event with no employees gives an empty list.
            return _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpView))
                .SetParameter("piStp2PayEvntID", idPayEvnt)
                .List<PayEvnt0004EmpView>()
                .ToList();
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004Emp data based on the ID from PayEvnt0004 table
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public PayEvnt0004EmpView GetPayEvnt0004EmpByLocation(int idPayEvnt, int position)
        {
            // Positions come from an ebms message where the first employee sits at 2, so anything
            // below 2 is rejected before querying.
            if (position <= 1)
            {
                throw new Exception($"position must be the location from ebms message, which starts at 2");
            }

            var query = ResourceHelper.PvAPIPayEvnt0004EmpByLocation;
            // Row number is position minus one: position 2 asks for row 1.
            var resultList = _session
                .CreateSQLQuery(query)
                .AddEntity(typeof(PayEvnt0004EmpView))
                .SetParameter("piStp2PayEvntID", idPayEvnt)
                .SetParameter("piRow", position - 1)
                .List<PayEvnt0004EmpView>();

            // A position past the last employee returns null.
            if (resultList.Count == 0)
            {
                return null;
            }

            var result = resultList.ToList();

            return result[0];
        }
    }
}
