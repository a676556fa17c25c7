using NHibernate;
using WebApiViewModels.SbrViewModels;

namespace DorriRex.Managers
{
    /// <summary>
    /// Looks up a single PayEvnt0004 record by key.
    /// </summary>
    public class PayEvnt0004Manager
    {
        private readonly ISession _session;

        public PayEvnt0004Manager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// This function retrieve the PayEvnt0004 data based on the ID
        /// </summary>
        /// <param name="idPayEvnt"></param>
        /// <returns></returns>
        public PayEvnt0004View GetPayEvnt0004Details(int idPayEvnt)
        {
            // Get returns null for an unknown ID.
            return _session.Get<PayEvnt0004View>(idPayEvnt);
        }
    }
}
