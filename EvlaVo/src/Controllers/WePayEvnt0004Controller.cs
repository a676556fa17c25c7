/*
 * Turns a stored pay event into XML: the parent record becomes one document, and each of its
 * employee records becomes a separate child document built from that employee's rows and income
 * streams. ReadPayEvntFromPayEventId opens ten single-purpose controllers, each with its own
 * session factory and session, reads through them, serializes with SbrUtilsPAYEVNT0004, and
 * disposes them in a finally block. Reads of the parent record and message saves go through this
 * controller's own manager and session.
 */
using EvlaVo.Managers;
using EvlaVo.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebApiViewModels.SbrViewModels;
using EvlaVo.RecordFactories.PAYEVNT0004;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt0004Emp;
using SbrConnectUtilsLib;

namespace EvlaVo.Controllers
{
    /// <summary>
    /// Builds the parent pay-event XML, plus one XML for each employee, from stored records. It
    /// opens its own session factory and session, which Dispose releases.
    /// </summary>
    public class WePayEvnt0004Controller : IDisposable
    {
        #region Private Members

        public readonly FenteVikDbContext FenteVikDbContext;
        /// <summary>
        /// Built from the context in the constructor, and closed in Dispose after the session it
        /// opened.
        /// </summary>
        public ISessionFactory fenteVikContext;
        public WePayEvnt0004Manager WePayEvnt0004Manager;
        public readonly ISession Session;

        #endregion

        #region Main Methods

        /// <summary>
        /// Leaves session, factory and manager null, so the methods backed by the manager need the
        /// other constructor.
        /// </summary>
        public WePayEvnt0004Controller()
        {

        }

        /// <summary>
        /// The session is opened once here and shared by every call on this instance until Dispose.
        /// </summary>
        public WePayEvnt0004Controller(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            fenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            Session = fenteVikContext.OpenSession();

            WePayEvnt0004Manager = new WePayEvnt0004Manager(Session);
        }

        /// <summary>
        /// Rolls back a still-active transaction before closing, so nothing uncommitted survives.
        /// The session goes before the factory that opened it, and the manager is nulled so later
        /// calls fail instead of touching a closed session.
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

            if (fenteVikContext != null)
            {
                fenteVikContext.Close();
                fenteVikContext.Dispose();
            }

            WePayEvnt0004Manager = null;
        }

        public PayEvnt0004View GetWePayEvntDetails(int idPayEvnt)
        {
            return WePayEvnt0004Manager.GetWePayEvntDetails(idPayEvnt);
        }

        /// <summary>
        /// Returns the parent XML in parentXml and, for each employee of the pay event, one XML in
        /// childXmls, with that employee's id at the same index in PayEvntEmpIDs. A pay event with
        /// no employees yields empty lists but still a parent document. isUpdate is only passed on
        /// to the parent payload builder.
        /// </summary>
        public void ReadPayEvntFromPayEventId(int PayEventID, bool isUpdate, out string parentXml, out List<string> childXmls, out List<int> PayEvntEmpIDs)
        {
            childXmls = new List<string>();
            PayEvntEmpIDs = new List<int>();

            // Each of these ten controllers opens its own session factory and session on the
            // shared context; the finally below calls Dispose on them in turn, whether generation
            // succeeds or throws.
            var WePayEvnt0004EmpController = new WePayEvnt0004EmpController(FenteVikDbContext);
            var WePayEvnt0004EmpDeductionItemController = new WePayEvnt0004EmpDeductionItemController(FenteVikDbContext);
            var WePayEvnt0004EmpRfbController = new WePayEvnt0004EmpRfbController(FenteVikDbContext);
            var WePayEvnt0004EmpSuperEntitlementYtdController = new WePayEvnt0004EmpSuperEntitlementYtdController(FenteVikDbContext);
            var WePayEvnt0004EmpIncomeStreamController = new WePayEvnt0004EmpIncomeStreamController(FenteVikDbContext);
            var WePayEvnt0004EmpAllowanceItemController = new WePayEvnt0004EmpAllowanceItemController(FenteVikDbContext);
            var WePayEvnt0004EmpEtpController = new WePayEvnt0004EmpEtpController(FenteVikDbContext);
            var WePayEvnt0004EmpLumpSumPaymentController = new WePayEvnt0004EmpLumpSumPaymentController(FenteVikDbContext);
            var WePayEvnt0004EmpPaidLeaveController = new WePayEvnt0004EmpPaidLeaveController(FenteVikDbContext);
            var WePayEvnt0004EmpSalarySacrificeController = new WePayEvnt0004EmpSalarySacrificeController(FenteVikDbContext);
            try
            {
                var payEvnt = SbrUtilsPAYEVNT0004.GeneratePayEvntPayloadDb(GetWePayEvntDetails(PayEventID), isUpdate);

                parentXml = SbrUtilsPAYEVNT0004.SerializeToString(typeof(PAYEVNT0004), payEvnt, PAYEVNT0004NameSpaces.GetNameSpaces());
                // xsi:schemaLocation is inserted by plain text replacement right after the tns
                // namespace declaration; if that exact attribute text is not in the serializer
                // output, the string stays unchanged.
                parentXml = parentXml.Replace("xmlns:tns=\"http://www.sbr.gov.au/ato/payevnt\"", "xmlns:tns=\"http://www.sbr.gov.au/ato/payevnt\" xsi:schemaLocation=\"http://www.sbr.gov.au/ato/payevnt ato.payevnt.0004.2020.01.00.xsd\"");

                // Employees are read by pay event id. Each employee's id then keys its deduction,
                // Rfb and super entitlement lists, while income stream children are keyed by
                // income stream id inside GetEmpIncomeStreamList.
                var empList = WePayEvnt0004EmpController.GetWePayEvnt0004EmpList(PayEventID);
                foreach (var emp in empList)
                {
                    // The id is added before its XML is built, so on normal completion
                    // PayEvntEmpIDs[i] and childXmls[i] describe the same employee.
                    PayEvntEmpIDs.Add(emp.idPayEvnt0004Emp);
                    var deductionItemList = WePayEvnt0004EmpDeductionItemController.GetWePayEvnt0004EmpDeductionItemList(emp.idPayEvnt0004Emp);
                    var rfbList = WePayEvnt0004EmpRfbController.GetWePayEvnt0004EmpRfbList(emp.idPayEvnt0004Emp);
                    var superEntitlementYtdList = WePayEvnt0004EmpSuperEntitlementYtdController.GetWePayEvnt0004EmpSuperEntitlementYtdList(emp.idPayEvnt0004Emp);
                    var incomeStreamList = GetEmpIncomeStreamList(emp.idPayEvnt0004Emp, WePayEvnt0004EmpIncomeStreamController,
                        WePayEvnt0004EmpAllowanceItemController, WePayEvnt0004EmpEtpController,
                        WePayEvnt0004EmpLumpSumPaymentController, WePayEvnt0004EmpPaidLeaveController, WePayEvnt0004EmpSalarySacrificeController);

                    var payEvntEmp = SbrUtilsPAYEVNT0004.GeneratePayEvntEmpPayloadDb(emp, deductionItemList, rfbList, superEntitlementYtdList, incomeStreamList);

                    var childXml = SbrUtilsPAYEVNT0004.SerializeToString(typeof(PAYEVNTEMP0004), payEvntEmp, PAYEVNTEMP0004NameSpaces.GetNameSpaces());
                    // Same schemaLocation insertion as the parent, with the employee namespace and
                    // schema file.
                    childXml = childXml.Replace("xmlns:tns=\"http://www.sbr.gov.au/ato/payevntemp\"", "xmlns:tns=\"http://www.sbr.gov.au/ato/payevntemp\" xsi:schemaLocation=\"http://www.sbr.gov.au/ato/payevntemp ato.payevntemp.0004.2020.01.00.xsd\"");
                    childXmls.Add(childXml);
                }
            }
            finally
            {
                WePayEvnt0004EmpController.Dispose();
                WePayEvnt0004EmpDeductionItemController.Dispose();
                WePayEvnt0004EmpRfbController.Dispose();
                WePayEvnt0004EmpSuperEntitlementYtdController.Dispose();
                WePayEvnt0004EmpIncomeStreamController.Dispose();
                WePayEvnt0004EmpAllowanceItemController.Dispose();
                WePayEvnt0004EmpEtpController.Dispose();
                WePayEvnt0004EmpLumpSumPaymentController.Dispose();
                WePayEvnt0004EmpPaidLeaveController.Dispose();
                WePayEvnt0004EmpSalarySacrificeController.Dispose();
            }
        }

        /// <summary>
        /// Builds one item per income stream of the employee and attaches that stream's allowance,
        /// Etp, lump sum, paid leave and salary sacrifice lists. For example, an employee with two
        /// streams costs 1 stream query plus 10 child queries here; with the 3 reads in the caller,
        /// that is 14 reads for that employee.
        /// </summary>
        private List<PayEvnt0004EmpIncomeStreamItem> GetEmpIncomeStreamList(int idPayEvntEmp, WePayEvnt0004EmpIncomeStreamController WePayEvnt0004EmpIncomeStreamController, 
            WePayEvnt0004EmpAllowanceItemController WePayEvnt0004EmpAllowanceItemController, WePayEvnt0004EmpEtpController WePayEvnt0004EmpEtpController, 
            WePayEvnt0004EmpLumpSumPaymentController WePayEvnt0004EmpLumpSumPaymentController, WePayEvnt0004EmpPaidLeaveController WePayEvnt0004EmpPaidLeaveController, 
            WePayEvnt0004EmpSalarySacrificeController WePayEvnt0004EmpSalarySacrificeController)
        {
            // An employee with no income streams gets an empty list, not null.
            var incomeStreamList = new List<PayEvnt0004EmpIncomeStreamItem>();

            foreach (var incomeStream in WePayEvnt0004EmpIncomeStreamController.GetWePayEvnt0004EmpIncomeStreamList(idPayEvntEmp))
            {
                var incomeStreamItem = new PayEvnt0004EmpIncomeStreamItem
                {
                    PayEvnt0004EmpIncomeStreamView = incomeStream,
                    PayEvnt0004EmpAllowanceItemViewList = WePayEvnt0004EmpAllowanceItemController.GetWePayEvnt0004EmpAllowanceItemList(incomeStream.idPayEvnt0004EmpIncomeStream),
                    PayEvnt0004EmpEtpViewList = WePayEvnt0004EmpEtpController.GetWePayEvnt0004EmpEtpList(incomeStream.idPayEvnt0004EmpIncomeStream),
                    PayEvnt0004EmpLumpSumPaymentViewList = WePayEvnt0004EmpLumpSumPaymentController.GetWePayEvnt0004EmpLumpSumPaymentList(incomeStream.idPayEvnt0004EmpIncomeStream),
                    PayEvnt0004EmpPaidLeaveViewList = WePayEvnt0004EmpPaidLeaveController.GetWePayEvnt0004EmpPaidLeaveList(incomeStream.idPayEvnt0004EmpIncomeStream),
                    PayEvnt0004EmpSalarySacrificeViewList = WePayEvnt0004EmpSalarySacrificeController.GetWePayEvnt0004EmpSalarySacrificeList(incomeStream.idPayEvnt0004EmpIncomeStream)
                };

                incomeStreamList.Add(incomeStreamItem);
            }

            return incomeStreamList;
        }

        /// <summary>
        /// Stores the message against the parent pay event through this controller's own session.
        /// </summary>
        public void SaveWePayEvnt0004Message(int payEvntId, string message)
        {
            WePayEvnt0004Manager.SavePayEvnt0004Message(payEvntId, message);
        }
        #endregion
    }
}
