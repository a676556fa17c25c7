/*
 * Reads deduction items of pay event employees through WePayEvnt0003EmpDeductionItemManager,
 * either one by id or all for one employee row, on a session this controller opens itself.
 * WePayEvnt0003Controller creates one of these for each payload build and disposes it in a finally
 * block.
 */
using System.Collections.Generic;
using NHibernate;
using WeHelper = EvlaVo.Utils.WeHelper;
using EvlaVo.Managers;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Controllers
{
    /// <summary>
    /// The class does not declare IDisposable, so callers release it by calling Dispose directly
    /// rather than through using.
    /// </summary>
    public class WePayEvnt0003EmpDeductionItemController
    {
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0003EmpDeductionItemManager WePayEvnt0003EmpDeductionItemManager;
        public readonly ISession Session;

        /// <summary>
        /// Leaves every field unset, so Dispose then only clears the manager field.
        /// </summary>
        public WePayEvnt0003EmpDeductionItemController()
        {

        }
        public WePayEvnt0003EmpDeductionItemController(FenteVikDbContext fenteVikDbContext)
        {
            this.FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(this.FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            WePayEvnt0003EmpDeductionItemManager = new WePayEvnt0003EmpDeductionItemManager(Session);
        }

        /// <summary>
        /// Rolls back an active transaction before closing the session and the factory.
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

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }
            WePayEvnt0003EmpDeductionItemManager = null;
        }

        public PayEvnt0003EmpDeductionItemView GetWePayEvntEmpDeductionItemDetails(int idPayEvntEmpDeductionItem)
        {
            return WePayEvnt0003EmpDeductionItemManager.GetWePayEvntEmpDeductionItemDetails(idPayEvntEmpDeductionItem);
        }

        /// <summary>
        /// Keyed by idPayEvntEmp; the list goes to the employee payload builder as its last item
        /// argument.
        /// </summary>
        public List<PayEvnt0003EmpDeductionItemView> GetWePayEvnt0003EmpDeductionItemList(int idPayEvntEmp)
        {
            return WePayEvnt0003EmpDeductionItemManager.GetWePayEvnt0003EmpDeductionItemList(idPayEvntEmp);
        }
    }
}
