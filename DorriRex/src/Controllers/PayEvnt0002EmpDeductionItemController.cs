/*
 * Reads PayEvnt0002 employee deduction items for an idPayEvntEmp through a
 * PayEvnt0002EmpDeductionItemManager bound to one payroll session. The ValbedorDbContext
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
    
    public class PayEvnt0002EmpDeductionItemController
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0002EmpDeductionItemManager PayEvnt0002EmpDeductionItemManager;
        public readonly ISession Session;

        public PayEvnt0002EmpDeductionItemController()
        {

        }

        public PayEvnt0002EmpDeductionItemController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0002EmpDeductionItemManager = new PayEvnt0002EmpDeductionItemManager(Session);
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

            this.PayEvnt0002EmpDeductionItemManager = null;
        }


        /// <summary>
        /// Returns a single view for idPayEvntEmp, while GetPayEvnt0002EmpDeductionItemList below
        /// returns a list for the same id.
        /// </summary>
        public PayEvnt0002EmpDeductionItemView GDeductionItemayEvnt0002EmpDeductionItemDetails(int idPayEvntEmp)
        {
            return PayEvnt0002EmpDeductionItemManager.GetPayEvnt0002EmpDeductionItemDetails(idPayEvntEmp);
        }

        public List<PayEvnt0002EmpDeductionItemView> GetPayEvnt0002EmpDeductionItemList(int idPayEvntEmp)
        {
            return PayEvnt0002EmpDeductionItemManager.GetPayEvnt0002EmpDeductionItemList(idPayEvntEmp);
        }
    }
}
