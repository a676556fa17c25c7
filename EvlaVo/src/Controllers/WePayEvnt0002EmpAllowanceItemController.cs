/*
 * Reads pay-event employee allowance items through a manager that shares a session this controller
 * opens from its own factory. Lookups go either by a single item id or by the owning pay-event
 * employee id, returning one view or a list. Dispose releases the session and the factory.
 */
using NHibernate;
using System.Collections.Generic;
using EvlaVo.Managers;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;
using WebUtils.Utils;

namespace EvlaVo.Controllers
{
    public class WePayEvnt0002EmpAllowanceItemController
    {
        // DB CONTEXT
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext = null;

        public WePayEvnt0002EmpAllowanceItemManager WePayEvnt0002EmpAllowanceItemManager;


        public readonly ISession Session;

        public WePayEvnt0002EmpAllowanceItemController()
        {

        }

        public WePayEvnt0002EmpAllowanceItemController(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            WePayEvnt0002EmpAllowanceItemManager = new WePayEvnt0002EmpAllowanceItemManager(Session);
        }

        /// <summary>
        /// An active transaction is rolled back first so unsaved work is dropped rather than kept,
        /// and the session is closed before its factory.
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


            WePayEvnt0002EmpAllowanceItemManager = null;
        }

        public PayEvnt0002EmpAllowanceItemView GetWePayEvntEmpAllowanceItemDetails(int idPayEvntEmpAllowanceItem)
        {
            return WePayEvnt0002EmpAllowanceItemManager.GetWePayEvntEmpAllowanceItemDetails(idPayEvntEmpAllowanceItem);
        }

        /// <summary>
        /// idPayEvntEmp is the parent employee record's id, not an item id; the list comes back as
        /// the manager builds it.
        /// </summary>
        public List<PayEvnt0002EmpAllowanceItemView> GetWePayEvnt0002EmpAllowanceItemList(int idPayEvntEmp)
        {
            return WePayEvnt0002EmpAllowanceItemManager.GetWePayEvnt0002EmpAllowanceItemList(idPayEvntEmp);
        }
    }
}
