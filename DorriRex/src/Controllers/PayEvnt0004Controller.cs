/*
 * Produces the PAYEVNT0004 XML for one stored pay event and writes lodgement error messages back
 * to the event's rows. The constructor builds a session factory through
 * Helper.CreatePayrollSession and opens one session that every manager here reuses; Dispose rolls
 * back any open transaction and closes it. ReadPayEvntFromPayEventId serializes the employer row,
 * then for each employee gathers per-employee lists and per-income-stream lists before serializing
 * that employee. Both save methods go through ExecuteUpdate, which commits its own transaction.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using EvlaVo.RecordFactories.PAYEVNT0004;
using NHibernate;
using SbrConnectUtilsLib;
using System;
using System.Collections.Generic;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004Emp;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Builds the PAYEVNT0004 (STP Phase 2) lodgement (the employer XML and one XML per employee)
    /// from the stored pay event, and stores lodgement errors against it. The session is opened in
    /// the constructor and shared by the managers, so Dispose must be called.
    /// </summary>
    public class PayEvnt0004Controller : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        /// <summary>
        /// A factory built per controller from the given context.
        /// </summary>
        public ISessionFactory ValbedorContext;
        public PayEvnt0004Manager PayEvnt0004Manager;
        /// <summary>
        /// Readonly, so every manager created here sees this same session for the controller's
        /// life.
        /// </summary>
        public readonly ISession Session;

        public PayEvnt0004Controller(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            PayEvnt0004Manager = new PayEvnt0004Manager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                // Rolls back whatever a caller left open, so closing never keeps a partial change.
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }
            PayEvnt0004Manager = null;
        }

        /// <summary>
        /// Stores a lodgement error against the pay event row in its own transaction, as
        /// PayEvnt0002Controller does.
        /// </summary>
        public void SavePayEvnt0004Message(int payEvntId, string message)
        {
            // An id matching no row updates nothing and raises no error.
            ExecuteUpdate("UPDATE [dbo].[_iptblStp2PayEvnt] SET cErrorMessage = :message WHERE idStp2PayEvnt = :id", payEvntId, message);
        }

        public void SavePayEvntEmp0004Message(int payEvntEmpId, string message)
        {
            ExecuteUpdate("UPDATE [dbo].[_iptblStp2PayEvntEmp] SET cErrorMessage = :message WHERE idStp2PayEvntEmp = :id", payEvntEmpId, message);
        }

        /// <summary>
        /// Binds the message and id as named parameters, so neither is spliced into the SQL text.
        /// </summary>
        private void ExecuteUpdate(string sql, int id, string message)
        {
            ITransaction tx = Session.BeginTransaction();
            try
            {
                Session.CreateSQLQuery(sql)
                    .SetParameter("message", message)
                    .SetParameter("id", id)
                    .ExecuteUpdate();
                // Commits only if the transaction is still active.
                if (tx.IsActive)
                {
                    tx.Commit();
                }
            }
            catch (Exception)
            {
                // Rolls back and rethrows, so the caller sees the original exception and nothing
                // from the failed update is kept.
                if (tx.IsActive)
                {
                    tx.Rollback();
                }
                throw;
            }
        }

        /// <summary>
        /// The employer XML, one XML per employee, and the employee row ids, which line up by index
        /// with the employee XMLs. Each employee's income streams carry their own allowance, ETP,
        /// lump-sum, paid-leave and salary-sacrifice rows. isUpdate reaches only the employer
        /// payload.
        /// </summary>
        public void ReadPayEvntFromPayEventId(int PayEventID, bool isUpdate, out string parentXml, out List<string> childXmls, out List<int> PayEvntEmpIDs)
        {
            // Start empty, so an event without employees returns just parentXml and two empty
            // lists.
            childXmls = new List<string>();
            PayEvntEmpIDs = new List<int>();
            // Each manager is built over the shared session.
            var payEvntEmpManager = new PayEvnt0004EmpManager(Session);
            var deductionItemManager = new PayEvnt0004EmpDeductionItemManager(Session);
            var rfbManager = new PayEvnt0004EmpRfbManager(Session);
            var superEntitlementYtdManager = new PayEvnt0004EmpSuperEntitlementYtdManager(Session);
            var incomeStreamManager = new PayEvnt0004EmpIncomeStreamManager(Session);
            var allowanceItemManager = new PayEvnt0004EmpAllowanceItemManager(Session);
            var etpManager = new PayEvnt0004EmpEtpManager(Session);
            var lumpSumPaymentManager = new PayEvnt0004EmpLumpSumPaymentManager(Session);
            var paidLeaveManager = new PayEvnt0004EmpPaidLeaveManager(Session);
            var salarySacrificeManager = new PayEvnt0004EmpSalarySacrificeManager(Session);

            // isUpdate goes only to the employer payload; the employee payloads never receive it.
            var payEvnt = SbrUtilsPAYEVNT0004.GeneratePayEvntPayloadDb(PayEvnt0004Manager.GetPayEvnt0004Details(PayEventID), isUpdate);
            parentXml = SbrUtilsPAYEVNT0004.SerializeToString(typeof(PAYEVNT0004), payEvnt, PAYEVNT0004NameSpaces.GetNameSpaces());
            // The order of this list sets the order of both PayEvntEmpIDs and childXmls.
            foreach (var emp in payEvntEmpManager.GetPayEvnt0004EmpList(PayEventID))
            {
                // Added before the employee's XML, so PayEvntEmpIDs[i] always belongs to
                // childXmls[i].
                PayEvntEmpIDs.Add(emp.idPayEvnt0004Emp);
                var incomeStreamList = new List<PayEvnt0004EmpIncomeStreamItem>();
                // Each stream takes five manager calls: an employee with two streams costs 1 + 2 ×
                // 5 calls here, plus the three per-employee lists below.
                foreach (var incomeStream in incomeStreamManager.GetPayEvnt0004EmpIncomeStreamList(emp.idPayEvnt0004Emp))
                {
                    var idIncomeStream = incomeStream.idPayEvnt0004EmpIncomeStream;
                    incomeStreamList.Add(new PayEvnt0004EmpIncomeStreamItem
                    {
                        PayEvnt0004EmpIncomeStreamView = incomeStream,
                        PayEvnt0004EmpAllowanceItemViewList = allowanceItemManager.GetPayEvnt0004EmpAllowanceItemList(idIncomeStream),
                        PayEvnt0004EmpEtpViewList = etpManager.GetPayEvnt0004EmpEtpList(idIncomeStream),
                        PayEvnt0004EmpLumpSumPaymentViewList = lumpSumPaymentManager.GetPayEvnt0004EmpLumpSumPaymentList(idIncomeStream),
                        PayEvnt0004EmpPaidLeaveViewList = paidLeaveManager.GetPayEvnt0004EmpPaidLeaveList(idIncomeStream),
                        PayEvnt0004EmpSalarySacrificeViewList = salarySacrificeManager.GetPayEvnt0004EmpSalarySacrificeList(idIncomeStream)
                    });
                }
                // Deductions, RFB and super entitlements are keyed on the employee, while
                // allowances, ETPs, lump sums, paid leave and salary sacrifice sit under each
                // income stream.
                var payEvntEmp = SbrUtilsPAYEVNT0004.GeneratePayEvntEmpPayloadDb(emp,
                    deductionItemManager.GetPayEvnt0004EmpDeductionItemList(emp.idPayEvnt0004Emp),
                    rfbManager.GetPayEvnt0004EmpRfbList(emp.idPayEvnt0004Emp),
                    superEntitlementYtdManager.GetPayEvnt0004EmpSuperEntitlementYtdList(emp.idPayEvnt0004Emp),
                    incomeStreamList);
                childXmls.Add(SbrUtilsPAYEVNT0004.SerializeToString(typeof(PAYEVNTEMP0004), payEvntEmp, PAYEVNTEMP0004NameSpaces.GetNameSpaces()));
            }
        }
    }
}
