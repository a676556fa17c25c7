/*
 * Reads PayEvnt0002 employee records through a PayEvnt0002EmpManager that shares this controller's
 * payroll session. All three queries take idPayEvnt: one returns a single detail view, one returns
 * a list, and one picks a record by position. The manager exists only after the ValbedorDbContext
 * constructor runs, and Dispose clears it again.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using System.Collections.Generic;

namespace DorriRex.Controllers
{
    using NHibernate;
    using WebApiViewModels.SbrViewModels;

    /// <summary>
    /// Holds one payroll session for the life of the instance; callers must call Dispose.
    /// </summary>
    public class PayEvnt0002EmpController : System.IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0002EmpManager PayEvnt0002EmpManager;
        public readonly ISession Session;
        
        public PayEvnt0002EmpController()
        {

        }

        public PayEvnt0002EmpController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();               
            PayEvnt0002EmpManager = new PayEvnt0002EmpManager(Session);
        }
        
        /// <summary>
        /// Rolls back a transaction the manager left active, so its changes are discarded. The
        /// session is then closed and disposed, and the manager is cleared, so later queries throw
        /// NullReferenceException.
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
             
             this.PayEvnt0002EmpManager = null;
         }

        public PayEvnt0002EmpView GetPayEvnt0002EmpDetails(int idPayEvnt)
        {
            return PayEvnt0002EmpManager.GetPayEvnt0002EmpDetails(idPayEvnt);
        }

        public List<PayEvnt0002EmpView> GetPayEvnt0002EmpList(int idPayEvnt)
        {
            return PayEvnt0002EmpManager.GetPayEvnt0002EmpList(idPayEvnt);
        }

        /// <summary>
        /// position is not range-checked here and is passed to the manager unchanged.
        /// </summary>
        public PayEvnt0002EmpView GetPayEvnt0002EmpByLocation(int idPayEvnt, int position)
        {
            return PayEvnt0002EmpManager.GetPayEvnt0002EmpByLocation(idPayEvnt, position);
        }
       

    }
}
