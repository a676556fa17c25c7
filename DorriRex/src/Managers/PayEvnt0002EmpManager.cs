using NHibernate;
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Transform;
using WebApiViewModels.SbrViewModels;
using DorriRex.Utils;

namespace DorriRex.Managers
{
    public class PayEvnt0002EmpManager
    {
        private readonly ISession _session;

        public PayEvnt0002EmpManager(ISession session)
        {
            _session = session;
        }

        public PayEvnt0002EmpView GetPayEvnt0002EmpDetails(int idPayEvnt)
        {           
             var queryText = ResourceHelper.PvAPIPayEvnt0002Emp;
            var list = _session.CreateSQLQuery(queryText).AddEntity(typeof(PayEvnt0002EmpView))
                .SetParameter("piPayEvntID", idPayEvnt)
                .List<PayEvnt0002EmpView>();
            // Null when no employee row exists for the pay event; callers must check before use.
            return list.Any() ? list.First() : null;
        }

        public List<PayEvnt0002EmpView> GetPayEvnt0002EmpList(int idPayEvnt)
        {
           
            var queryText = ResourceHelper.PvAPIPayEvnt0002Emp;
            var list = _session.CreateSQLQuery(queryText).AddEntity(typeof(PayEvnt0002EmpView))
                .SetParameter("piPayEvntID", idPayEvnt)
                .List<PayEvnt0002EmpView>();
            // Empty list, not null, when the pay event has no employee rows.
            return list.ToList();
        }

        /// <summary>
        /// This method will get a PayEvnt0002EmpView object corresponding to the requested Message.Data position
        /// 
        /// What we do here is we create a dynamic query, and add in a count column to be used as a simple 
        /// ordering mechanism, and to get the requested row out of the result set
        /// 
        /// The counter is base 1, and the location is base 2
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public PayEvnt0002EmpView GetPayEvnt0002EmpByLocation(int idPayEvnt, int position)
        {
            // Positions 0 and 1 are rejected outright; the smallest accepted position is 2.
            if(position <= 1)
            {
                throw new Exception("position must be the location from ebms message, which starts at 2");
            }

            var queryText = ResourceHelper.PvAPIPayEvnt0002EmpByLocation;
            var list = _session.CreateSQLQuery(queryText).AddEntity(typeof(PayEvnt0002EmpView))
                .SetParameter("piPayEvntID", idPayEvnt)
                .SetParameter("piRow", position - 1)
                .List<PayEvnt0002EmpView>();

            // A position past the last employee row gives null rather than an exception.
            if (list.Count == 0)
                return null;

            return list.ToList()[0];
        }
    }
}
