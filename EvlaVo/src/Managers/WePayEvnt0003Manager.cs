using NHibernate;
using System.Linq;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads a PAYEVNT0003 pay event header from EmpPayEvnt and stores its lodgement message.
    /// </summary>
    public class WePayEvnt0003Manager
    {
        private readonly ISession _session;

        public WePayEvnt0003Manager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Loads one pay event header by Id. It returns null when no row matches.
        /// </summary>
        public PayEvnt0003View GetWePayEvntDetails(int idPayEvnt)
        {
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0003View>(_session, "idPayEvnt", "EmpPayEvnt", "Id", idPayEvnt).FirstOrDefault();
        }

        public void SavePayEvnt0003Message(int payEvntId, string message)
        {
            WePayEvntHelper.SaveMessage(_session, "EmpPayEvnt", payEvntId, message);
        }
    }
}
