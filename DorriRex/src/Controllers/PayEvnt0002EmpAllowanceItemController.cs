/*
 * Reads PayEvnt0002 employee allowance items for an idPayEvntEmp through a
 * PayEvnt0002EmpAllowanceItemManager bound to one payroll session. The ValbedorDbContext
 * constructor opens that session; the parameterless constructor leaves the session and the manager
 * null. Dispose rolls back any active transaction, closes and disposes the session, and clears the
 * manager, after which both query methods throw NullReferenceException.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using System.Collections.Generic;

namespace DorriRex.Controllers
{
    using NHibernate;
    using WebApiViewModels.SbrViewModels;

    public class PayEvnt0002EmpAllowanceItemController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0002EmpAllowanceItemManager PayEvnt0002EmpAllowanceItemManager;
        public readonly ISession Session;

        public PayEvnt0002EmpAllowanceItemController()
        {

        }

        public PayEvnt0002EmpAllowanceItemController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0002EmpAllowanceItemManager = new PayEvnt0002EmpAllowanceItemManager(Session);
        }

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

            this.PayEvnt0002EmpAllowanceItemManager = null;
        }


        /// <summary>
        /// Returns a single view for idPayEvntEmp, while GetPayEvnt0002EmpAllowanceItemList below
        /// returns a list for the same id.
        /// </summary>
        public PayEvnt0002EmpAllowanceItemView GAllowanceItemayEvnt0002EmpAllowanceItemDetails(int idPayEvntEmp)
        {
            return PayEvnt0002EmpAllowanceItemManager.GetPayEvnt0002EmpAllowanceItemDetails(idPayEvntEmp);
        }

        public List<PayEvnt0002EmpAllowanceItemView> GetPayEvnt0002EmpAllowanceItemList(int idPayEvntEmp)
        {
            return PayEvnt0002EmpAllowanceItemManager.GetPayEvnt0002EmpAllowanceItemList(idPayEvntEmp);
        }
    }
}
