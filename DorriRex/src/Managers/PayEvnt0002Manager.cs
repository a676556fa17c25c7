namespace DorriRex.Managers
{
    using DorriRex.Utils;
    using NHibernate;
    using WebApiViewModels.SbrViewModels;

    /// <summary>
    /// Manager for PayEvnt0002 (Employee Payroll Event) operations
    /// </summary>
    public class PayEvnt0002Manager
    {
        private readonly ISession _session;

        /// <summary>
        /// Initializes a new instance of the <see cref="PayEvnt0002Manager"/> class
        /// </summary>
        /// <param name="session">The NHibernate session</param>
        public PayEvnt0002Manager(ISession session)
        {
            this._session = session;
        }

        /// <summary>
        /// Gets a PayEvnt0002 record by ID
        /// </summary>
        /// <param name="idPayEvnt">The PayEvnt0002 ID</param>
        /// <returns>The PayEvnt0002 view, or null if not found</returns>
        public PayEvnt0002View GetPayEvnt0002Details(int idPayEvnt)
        {
            string sql = ResourceHelper.PvAPIPayEvnt0002;
            // The record is loaded by its id through the session's entity mapping; the SQL
            // resource read above is not passed to this call.
            return this._session.Get<PayEvnt0002View>(idPayEvnt);
        }
    }
}
