using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using SbrConnectUtilsLib;
using System;
using System.Collections.Generic;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt;
using WebApiViewModels.SbrViewModels.Ato.PayEvntEmp;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Builds the PAYEVNT0003 lodgement (the employer XML and one XML per employee) from the
    /// stored pay event, and stores lodgement errors against it. The session is opened in the
    /// constructor and shared by the managers, so Dispose must be called.
    /// </summary>
    public class PayEvnt0003Controller : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public PayEvnt0003Manager PayEvnt0003Manager;
        public readonly ISession Session;

        public PayEvnt0003Controller(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0003Manager = new PayEvnt0003Manager(Session);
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
            PayEvnt0003Manager = null;
        }

        /// <summary>
        /// Stores a lodgement error against the pay event row in its own transaction, as
        /// PayEvnt0002Controller does.
        /// </summary>
        public void SavePayEvnt0003Message(int payEvntId, string message)
        {
            ExecuteUpdate("UPDATE [dbo].[_iptblEmployeePayEvnt] SET cErrorMessage = :message WHERE idPayEvnt = :id", payEvntId, message);
        }

        public void SavePayEvntEmp0003Message(int payEvntEmpId, string message)
        {
            ExecuteUpdate("UPDATE [dbo].[_iptblEmployeePayEvntEmp] SET cErrorMessage = :message WHERE idPayEvntEmp = :id", payEvntEmpId, message);
        }

        private void ExecuteUpdate(string sql, int id, string message)
        {
            ITransaction tx = Session.BeginTransaction();
            try
            {
                Session.CreateSQLQuery(sql)
                    .SetParameter("message", message)
                    .SetParameter("id", id)
                    .ExecuteUpdate();
                if (tx.IsActive)
                {
                    tx.Commit();
                }
            }
            catch (Exception)
            {
                if (tx.IsActive)
                {
                    tx.Rollback();
                }
                throw;
            }
        }

        /// <summary>
        /// The employer XML, one XML per employee, and the employee row ids, which line up by index
        /// with the employee XMLs. isUpdate reaches only the employer payload.
        /// </summary>
        public void ReadPayEvntFromPayEventId(int PayEventID, bool isUpdate, out string parentXml, out List<string> childXmls, out List<int> PayEvntEmpIDs)
        {
            childXmls = new List<string>();
            PayEvntEmpIDs = new List<int>();
            var payEvntEmpManager = new PayEvnt0003EmpManager(Session);
            var payEvntEmpEtpManager = new PayEvnt0003EmpEtpManager(Session);
            var payEvntEmpAllowanceItemManager = new PayEvnt0003EmpAllowanceItemManager(Session);
            var payEvntEmpDeductionItemManager = new PayEvnt0003EmpDeductionItemManager(Session);

            var payEvnt = SbrUtils.GeneratePayEvntPayloadDb(PayEvnt0003Manager.GetPayEvnt0003Details(PayEventID), isUpdate);
            parentXml = SbrUtils.SerializeToString(typeof(PAYEVNT0003), payEvnt, PAYEVNT0003NameSpaces.GetNameSpaces());
            foreach (var emp in payEvntEmpManager.GetPayEvnt0003EmpList(PayEventID))
            {
                PayEvntEmpIDs.Add(emp.idPayEvntEmp);
                var etps = payEvntEmpEtpManager.GetPayEvnt0003EmpEtpList(emp.idPayEvntEmp);
                var allowanceItems = payEvntEmpAllowanceItemManager.GetPayEvnt0003EmpAllowanceItemList(emp.idPayEvntEmp);
                var deductionItems = payEvntEmpDeductionItemManager.GetPayEvnt0003EmpDeductionItemList(emp.idPayEvntEmp);
                var payEvntEmp = SbrUtils.GeneratePayEvntEmpPayloadDb(emp, etps, allowanceItems, deductionItems);
                childXmls.Add(SbrUtils.SerializeToString(typeof(PAYEVNTEMP0003), payEvntEmp, PAYEVNTEMP0003NameSpaces.GetNameSpaces()));
            }
        }
    }
}
