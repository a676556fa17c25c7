/*
 * Reads allowance items of pay event employees through WePayEvnt0003EmpAllowanceItemManager,
 * either one item by id or all items for one employee row. WePayEvnt0003Controller builds one of
 * these for each payload build and disposes it in a finally block.
 */
using System.Collections.Generic;
using NHibernate;
using WeHelper = EvlaVo.Utils.WeHelper;
using EvlaVo.Managers;
using WebApiViewModels.SbrViewModels;


namespace EvlaVo.Controllers
{
    /// <summary>
    /// The class does not declare IDisposable, so it cannot sit in a using block and Dispose must
    /// be called directly.
    /// </summary>
    public class WePayEvnt0003EmpAllowanceItemController
    {
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0003EmpAllowanceItemManager WePayEvnt0003EmpAllowanceItemManager;
        public readonly ISession Session;

        /// <summary>
        /// Leaves every field unset, so Dispose then only clears the manager field.
        /// </summary>
        public WePayEvnt0003EmpAllowanceItemController()
        {

        }
        /// <summary>
        /// Opens a separate factory and session from the context for this instance's manager.
        /// </summary>
        public WePayEvnt0003EmpAllowanceItemController(FenteVikDbContext fenteVikDbContext)
        {
            this.FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(this.FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            WePayEvnt0003EmpAllowanceItemManager = new WePayEvnt0003EmpAllowanceItemManager(Session);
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

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }
            WePayEvnt0003EmpAllowanceItemManager = null;
        }

        public PayEvnt0003EmpAllowanceItemView GetWePayEvntEmpAllowanceItemDetails(int idPayEvntEmpAllowanceItem)
        {
            return WePayEvnt0003EmpAllowanceItemManager.GetWePayEvntEmpAllowanceItemDetails(idPayEvntEmpAllowanceItem);
        }

        /// <summary>
        /// Keyed by idPayEvntEmp; WePayEvnt0003Controller passes the result straight to the
        /// employee payload builder.
        /// </summary>
        public List<PayEvnt0003EmpAllowanceItemView> GetWePayEvnt0003EmpAllowanceItemList(int idPayEvntEmp)
        {
            return WePayEvnt0003EmpAllowanceItemManager.GetWePayEvnt0003EmpAllowanceItemList(idPayEvntEmp);
        }


    }
}
