/*
 * Holds an NHibernate session given by the caller but defines no operations on it.
 */
using NHibernate;

namespace EvlaVo.Managers
{
    public class WeAtoManager
    {
        private readonly ISession _session;

        public WeAtoManager(ISession session)
        {
            _session = session;
        }

    }
}
