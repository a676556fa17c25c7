/*
 * Exposes employee status-update operations over one NHibernate session built from a
 * FenteVikDbContext. The constructor opens the session and hands it to a WeStatusUpdateManager,
 * which does all the data work. Dispose discards any uncommitted transaction, then closes the
 * session and its factory. The flag reset goes through the ids in order and stops calling the
 * manager after the first reported error.
 */
using NHibernate;
using EvlaVo.Managers;
using EvlaVo.Utils;

using WebApiViewModels.FenteVikViewModels;

using System.Collections.Generic;

namespace EvlaVo.Controllers
{
    public class WeStatusUpdateController : System.IDisposable
    {
        public readonly FenteVikDbContext WeDbContext;
        public ISessionFactory WeContext;
        public WeStatusUpdateManager WeStatusUpdateMgr;

        public readonly ISession Session;

        public WeStatusUpdateController() { }

        /// <summary>
        /// Order matters: the factory is built from the context, the session is opened from it, and
        /// the manager is bound to that same session.
        /// </summary>
        public WeStatusUpdateController(FenteVikDbContext weDbContext)
        {
            WeDbContext = weDbContext;
            WeContext = WeHelper.CreateSessionFactory(WeDbContext);
            Session = WeContext.OpenSession();
            WeStatusUpdateMgr = new WeStatusUpdateManager(Session);
        }

        /// <summary>
        /// An active transaction is rolled back so uncommitted work is discarded. The session is
        /// closed before the factory that created it.
        /// </summary>
        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }
            if (WeContext != null)
            {
                WeContext.Close();
                WeContext.Dispose();
                WeContext = null;
            }
            WeStatusUpdateMgr = null;
        }
        public IEnumerable<WeChangeEmployeeStatusUpdateView> WeGetChangeEmployeeStatusUpdateList(int id)
        {
            return WeStatusUpdateMgr.GetChangeEmpStatusList(id); 
        }
        /// <summary>
        /// Returns one view per input id, in input order. For ids [5, 6, 7], if id 6 comes back
        /// with an error, ids 5 and 6 hold the manager's results and id 7 gets a placeholder
        /// without being reset.
        /// </summary>
        public List<WeChangeEmployeeStatusUpdateView> ResetChangedByFenteVikFlag(List<int> apiChangeEmployeeIdList)
        {
            List<WeChangeEmployeeStatusUpdateView> weChangeEmployeeStatusUpdateList = new List<WeChangeEmployeeStatusUpdateView>();

            bool isResetSucess = true;

            foreach(int id in apiChangeEmployeeIdList)
            {
                WeChangeEmployeeStatusUpdateView weChangeEmployeeStatus;

                if (isResetSucess)
                {
                    weChangeEmployeeStatus = WeStatusUpdateMgr.ResetChangedByValbedorFlag(id);
                    // Any ErrorMessage other than the empty string, including null, counts as a
                    // failure.
                    if (weChangeEmployeeStatus.ErrorMessage != string.Empty)
                    {
                        isResetSucess = false;
                    }
                }
                else
                {
                    // The placeholder carries only ChangeEmployeeId, so the caller can see which
                    // ids were skipped.
                    weChangeEmployeeStatus = new WeChangeEmployeeStatusUpdateView() { ChangeEmployeeId = id };
                }
                weChangeEmployeeStatusUpdateList.Add(weChangeEmployeeStatus);

            }
            return weChangeEmployeeStatusUpdateList;
        }
    }
}
