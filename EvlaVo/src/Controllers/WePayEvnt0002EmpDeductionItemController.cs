/*
 * Reads deduction items of pay-event employees through a manager bound to a session that this
 * controller opens from a factory it builds itself. One method fetches a single item by its id,
 * and the other lists all items under a pay-event employee id; both delegate unchanged. Dispose
 * must run to roll back any live transaction and close the session and factory.
 */
using NHibernate;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;
using WebUtils.Utils;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0002EmpDeductionItemController
    {
        // DB CONTEXT
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext = null;

        public WePayEvnt0002EmpDeductionItemManager WePayEvnt0002EmpDeductionItemManager;


        public readonly ISession Session;

        public WePayEvnt0002EmpDeductionItemController()
        {

        }

        public WePayEvnt0002EmpDeductionItemController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            WePayEvnt0002EmpDeductionItemManager = new WePayEvnt0002EmpDeductionItemManager(Session);
        }

        /// <summary>
        /// Rollback comes before Close so an open transaction is not left behind on the session;
        /// the null check covers the parameterless constructor, which opens nothing.
        /// </summary>
        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                    Session.Transaction.Rollback();

                Session.Close();
                Session.Dispose();
            }

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }


            WePayEvnt0002EmpDeductionItemManager = null;
        }

        public PayEvnt0002EmpDeductionItemView GetWePayEvntEmpDeductionItemDetails(int idPayEvntEmpDeductionItem)
        {
            return WePayEvnt0002EmpDeductionItemManager.GetWePayEvntEmpDeductionItemDetails(idPayEvntEmpDeductionItem);
        }

        /// <summary>
        /// Filters by the parent employee record's id, not by a deduction item id.
        /// </summary>
        public List<PayEvnt0002EmpDeductionItemView> GetWePayEvnt0002EmpDeductionItemList(int idPayEvntEmp)
        {
            return WePayEvnt0002EmpDeductionItemManager.GetWePayEvnt0002EmpDeductionItemList(idPayEvntEmp);
        }
    }
}
