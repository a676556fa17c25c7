using DorriRex.Utils;
using NHibernate;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Looks up a single PayEvnt0003 record by key.
    /// </summary>
    public class PayEvnt0003Manager
    {
        private readonly ISession _session;

        public PayEvnt0003Manager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0003 data based on the ID
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public PayEvnt0003View GetPayEvnt0003Details(int idPayEvnt)
        {
            // This query text is read but never passed on; the lookup goes through the session
            // mapping.
            var query = ResourceHelper.PvAPIPayEvnt0003;

            // Get returns null for an unknown ID.
            return _session.Get<PayEvnt0003View>(idPayEvnt);
        }
    }
}
