/*
 * Reads the highest APIChangeEmployeeId among staged employees through a LINQ query on the
 * injected session, falling back to 0.
 */
using NHibernate;
using System.Linq;
using EvlaVo.Entities;

namespace EvlaVo.Managers
{
    public class WeMaxChangeEmployeeIdManager
    {
        private readonly ISession _session;

        public WeMaxChangeEmployeeIdManager(ISession session) { _session = session; }    


        public int GetMaxApiChangeEmployeeId()
        {
            var maxAPIChangeEmployeeId = _session.Query<WeStagedEmployee>().Max(x => x.APIChangeEmployeeId);
            // Max is null when there are no staged rows or none has an id.
            if (maxAPIChangeEmployeeId.HasValue)
            {
                return (int)maxAPIChangeEmployeeId.Value;
            }

            return 0;

        }
    }
}
