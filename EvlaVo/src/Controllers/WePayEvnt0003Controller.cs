/*
 * Turns one stored pay event and its employee rows into XML strings for lodgement. The event's own
 * details are read through this controller's manager and serialized as the parent document. Then
 * each employee of the event is read with its ETP, deduction and allowance items and serialized as
 * one child document. Each helper controller it creates opens its own NHibernate session from the
 * same database context, and all of them are disposed in a finally block.
 */
using System;
using System.Collections.Generic;
using EvlaVo.Managers;
using NHibernate;
using WeHelper = EvlaVo.Utils.WeHelper;
using WebApiViewModels.SbrViewModels;


namespace EvlaVo.Controllers
{
    /// <summary>
    /// Because it implements IDisposable it can sit in a using block. Dispose rolls back any active
    /// transaction before closing the session, and then closes the factory.
    /// </summary>
    public class WePayEvnt0003Controller : IDisposable
    {
        public readonly FenteVikDbContext FenteVikDbContext;
        /// <summary>
        /// Session factory built for this instance from FenteVikDbContext; Session is the only
        /// session opened from it here.
        /// </summary>
        public ISessionFactory fenteVikContext;
        public WePayEvnt0003Manager WePayEvnt0003Manager;
        public readonly ISession Session;

        /// <summary>
        /// Leaves context, factory, session and manager unset, so Dispose then only clears the
        /// manager field.
        /// </summary>
        public WePayEvnt0003Controller()
        {

        }

        /// <summary>
        /// FenteVikDbContext is kept so that ReadPayEvntFromPayEventId can build its helper
        /// controllers from the same context.
        /// </summary>
        public WePayEvnt0003Controller(FenteVikDbContext fenteVikDbContext)
        {
            this.FenteVikDbContext = fenteVikDbContext;
            fenteVikContext = WeHelper.CreateSessionFactory(this.FenteVikDbContext);
            Session = fenteVikContext.OpenSession();
            WePayEvnt0003Manager = new WePayEvnt0003Manager(Session);
        }

        /// <summary>
        /// Rolls back an active transaction first so closing the session leaves no uncommitted work
        /// open. It then closes and disposes the session and the factory, and drops the manager.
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
            WePayEvnt0003Manager = null;
        }

        /// <summary>
        /// Reads the event view by id through this controller's own session; the read methods below
        /// feed the result to the parent payload builder.
        /// </summary>
        public PayEvnt0003View GetWePayEvntDetails(int idPayEvnt)
        {
            return WePayEvnt0003Manager.GetWePayEvntDetails(idPayEvnt);
        }

        /// <summary>
        /// Passes the event id and message to the manager's save call unchanged.
        /// </summary>
        public void SaveWePayEvnt0003Message(int payEvntId, string message)
        {
            WePayEvnt0003Manager.SavePayEvnt0003Message(payEvntId, message);
        }

        /// <summary>
        /// Returns the parent XML plus one child XML per employee, in the order
        /// GetWePayEvnt0003EmpList returns them. An event with no employees still yields a
        /// parentXml, with an empty childXmls.
        /// </summary>
        public void ReadPayEvntFromPayEventId(int PayEventID, bool isUpdate, out string parentXml, out List<string> childXmls)
        {
            childXmls = new List<string>();

            // Each of the four helpers opens its own session factory and session from
            // FenteVikDbContext, separate from this controller's Session.
            WePayEvnt0003EmpController weEvnt0003EmpCtlr = new WePayEvnt0003EmpController(FenteVikDbContext);
            WePayEvnt0003EmpEtpController weEvnt0003EmpEtpCtlr = new WePayEvnt0003EmpEtpController(FenteVikDbContext);
            WePayEvnt0003EmpAllowanceItemController weEvnt0003EmpAllowanceItemCtlr = new WePayEvnt0003EmpAllowanceItemController(FenteVikDbContext);
            WePayEvnt0003EmpDeductionItemController weEvnt0003EmpDeductionItemCtlr = new WePayEvnt0003EmpDeductionItemController(FenteVikDbContext);


            // The parent is generated and serialized first. Then, for each employee, the ETP,
            // deduction and allowance lists are fetched by idPayEvntEmp and passed to
            // GeneratePayEvntEmpPayloadDb in the order ETP, allowance, deduction. Each child is
            // then serialized with its own namespaces.
            try
            {
                // Create Payload for PayEvnt (main payload)
                var PAYEVNT0003 = SbrConnectUtilsLib.SbrUtils.GeneratePayEvntPayloadDb(GetWePayEvntDetails(PayEventID), isUpdate);

                // Convert the object to an XML string
                parentXml = SbrConnectUtilsLib.SbrUtils.SerializeToString(typeof(WebApiViewModels.SbrViewModels.Ato.PayEvnt.PAYEVNT0003),
                                    PAYEVNT0003, WebApiViewModels.SbrViewModels.Ato.PayEvnt.PAYEVNT0003NameSpaces.GetNameSpaces());


                // Process each employee
                foreach (PayEvnt0003EmpView employee in weEvnt0003EmpCtlr.GetWePayEvnt0003EmpList(PayEventID))
                {

                    // Convert the ETP records for each employee into a list
                    List<PayEvnt0003EmpEtpView> etpRecords = weEvnt0003EmpEtpCtlr.GetWePayEvnt0003EmpEtpList(employee.idPayEvntEmp);
                    // Convert the Deduction records for each employee into a list
                    List<PayEvnt0003EmpDeductionItemView> deductionRecords
                        = weEvnt0003EmpDeductionItemCtlr.GetWePayEvnt0003EmpDeductionItemList(employee.idPayEvntEmp);

                    // Convert the Allowance records for each employee into a list
                    List<PayEvnt0003EmpAllowanceItemView> allowanceRecords
                        = weEvnt0003EmpAllowanceItemCtlr.GetWePayEvnt0003EmpAllowanceItemList(employee.idPayEvntEmp);

                    // Create the XML for each employee
                    WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.PAYEVNTEMP0003 payEvntEmp = SbrConnectUtilsLib.SbrUtils.GeneratePayEvntEmpPayloadDb(
                                                                        employee,
                                                                        etpRecords,
                                                                        allowanceRecords,
                                                                        deductionRecords);

                    // Convert the employee object to an XML string
                    childXmls.Add(SbrConnectUtilsLib.SbrUtils.SerializeToString(typeof(WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.PAYEVNTEMP0003),
                                        payEvntEmp, WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.PAYEVNTEMP0003NameSpaces.GetNameSpaces()));
                }
            }
            finally
            {
                // Runs whether generation succeeds or throws, closing each helper's session and
                // factory.
                weEvnt0003EmpCtlr.Dispose();
                weEvnt0003EmpEtpCtlr.Dispose();
                weEvnt0003EmpAllowanceItemCtlr.Dispose();
                weEvnt0003EmpDeductionItemCtlr.Dispose();
            }
        }

        /// <summary>
        /// Same as the four-argument overload, but it also returns each employee's idPayEvntEmp.
        /// PayEvntEmpIDs[i] belongs to childXmls[i] because both lists are appended in the same
        /// loop pass.
        /// </summary>
        public void ReadPayEvntFromPayEventId(int PayEventID, bool isUpdate, out string parentXml, out List<string> childXmls, out List<int> PayEvntEmpIDs)
        {
            childXmls = new List<string>();
            PayEvntEmpIDs = new List<int>();

            WePayEvnt0003EmpController weEvnt0003EmpCtlr = new WePayEvnt0003EmpController(FenteVikDbContext);
            WePayEvnt0003EmpEtpController weEvnt0003EmpEtpCtlr = new WePayEvnt0003EmpEtpController(FenteVikDbContext);
            WePayEvnt0003EmpAllowanceItemController weEvnt0003EmpAllowanceItemCtlr = new WePayEvnt0003EmpAllowanceItemController(FenteVikDbContext);
            WePayEvnt0003EmpDeductionItemController weEvnt0003EmpDeductionItemCtlr = new WePayEvnt0003EmpDeductionItemController(FenteVikDbContext);


            try
            {
                // Create Payload for PayEvnt (main payload)
                var PAYEVNT0003 = SbrConnectUtilsLib.SbrUtils.GeneratePayEvntPayloadDb(GetWePayEvntDetails(PayEventID), isUpdate);

                // Convert the object to an XML string
                parentXml = SbrConnectUtilsLib.SbrUtils.SerializeToString(typeof(WebApiViewModels.SbrViewModels.Ato.PayEvnt.PAYEVNT0003),
                                    PAYEVNT0003, WebApiViewModels.SbrViewModels.Ato.PayEvnt.PAYEVNT0003NameSpaces.GetNameSpaces());


                // Process each employee
                foreach (PayEvnt0003EmpView employee in weEvnt0003EmpCtlr.GetWePayEvnt0003EmpList(PayEventID))
                {
                    // The id is added before the child is built. Each pass either appends to both
                    // lists or throws, so on return the two lists have the same length.
                    PayEvntEmpIDs.Add(employee.idPayEvntEmp);
                    // Convert the ETP records for each employee into a list
                    List<PayEvnt0003EmpEtpView> etpRecords = weEvnt0003EmpEtpCtlr.GetWePayEvnt0003EmpEtpList(employee.idPayEvntEmp);
                    // Convert the Deduction records for each employee into a list
                    List<PayEvnt0003EmpDeductionItemView> deductionRecords
                        = weEvnt0003EmpDeductionItemCtlr.GetWePayEvnt0003EmpDeductionItemList(employee.idPayEvntEmp);

                    // Convert the Allowance records for each employee into a list
                    List<PayEvnt0003EmpAllowanceItemView> allowanceRecords
                        = weEvnt0003EmpAllowanceItemCtlr.GetWePayEvnt0003EmpAllowanceItemList(employee.idPayEvntEmp);

                    // Create the XML for each employee
                    WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.PAYEVNTEMP0003 payEvntEmp = SbrConnectUtilsLib.SbrUtils.GeneratePayEvntEmpPayloadDb(
                                                                        employee,
                                                                        etpRecords,
                                                                        allowanceRecords,
                                                                        deductionRecords);

                    // Convert the employee object to an XML string
                    childXmls.Add(SbrConnectUtilsLib.SbrUtils.SerializeToString(typeof(WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.PAYEVNTEMP0003),
                                        payEvntEmp, WebApiViewModels.SbrViewModels.Ato.PayEvntEmp.PAYEVNTEMP0003NameSpaces.GetNameSpaces()));
                }
            }
            finally
            {
                // Same cleanup as the other overload; it runs even when building a child throws.
                weEvnt0003EmpCtlr.Dispose();
                weEvnt0003EmpEtpCtlr.Dispose();
                weEvnt0003EmpAllowanceItemCtlr.Dispose();
                weEvnt0003EmpDeductionItemCtlr.Dispose();
            }
        }
    }
}
