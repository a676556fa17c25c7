/*
 * Reads a PAYEVNT0002 pay event and turns it into lodgement XML, using one NHibernate session
 * opened over the FenteVik database context. The header becomes one parent document and each
 * employee one child document. DorriRex's PayEvnt0002Controller builds both payloads, and each
 * kind is serialised with its own namespace set. Employee, termination payment, allowance and
 * deduction rows come from four separate controllers, each made from the same context. The
 * instance owns its session and session factory until Dispose.
 */
using System;
using System.Collections.Generic;
using EvlaVo.Managers;
using NHibernate;
using WeHelper = EvlaVo.Utils.WeHelper;
using WebApiViewModels.SbrViewModels;
using WebApiViewModels.SbrViewModels.Ato.PayEvnt;
using WebApiViewModels.SbrViewModels.Ato.PayEvntEmp;
using PayEvnt0002Controller = DorriRex.Controllers.PayEvnt0002Controller;

namespace EvlaVo.Controllers
{
    /// <summary>
    /// Reads a PAYEVNT0002 pay event and its employees from the Access file and serialises them to
    /// parent and child XML for lodgement. The payloads are built as for the SQL Server payroll.
    /// </summary>
    public class WePayEvnt0002Controller : IDisposable
    {
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory fenteVikContext;
        public WePayEvnt0002Manager WePayEvnt0002Manager;
        public readonly ISession Session;

        public WePayEvnt0002Controller(FenteVikDbContext fenteVikDbContext)
        {
            FenteVikDbContext = fenteVikDbContext;
            fenteVikContext = WeHelper.CreateSessionFactory(FenteVikDbContext);
            // The session stays open for the instance's life, and the manager reads every header
            // through it.
            Session = fenteVikContext.OpenSession();
            WePayEvnt0002Manager = new WePayEvnt0002Manager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                // A transaction still active at disposal is rolled back before the session closes.
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            // The factory is closed only after the session it opened.
            if (fenteVikContext != null)
            {
                fenteVikContext.Close();
                fenteVikContext.Dispose();
            }
            WePayEvnt0002Manager = null;
        }

        public PayEvnt0002View GetWePayEvntDetails(int idPayEvnt)
        {
            return WePayEvnt0002Manager.GetWePayEvntDetails(idPayEvnt);
        }

        public void ReadPayEvntFromPayEventId(int PayEventID, out string parentXml, out List<string> childXmls)
        {
            // An out parameter must be assigned before the method returns, and the employee loop
            // appends to this list.
            childXmls = new List<string>();

            var weEvnt0002EmpCtlr = new WePayEvnt0002EmpController(FenteVikDbContext);
            var weEvnt0002EmpEtpCtlr = new WePayEvnt0002EmpEtpController(FenteVikDbContext);
            var weEvnt0002EmpAllowanceItemCtlr = new WePayEvnt0002EmpAllowanceItemController(FenteVikDbContext);
            var weEvnt0002EmpDeductionItemCtlr = new WePayEvnt0002EmpDeductionItemController(FenteVikDbContext);
            try
            {
                var payEvnt = PayEvnt0002Controller.GeneratePayEvntPayloadDb(GetWePayEvntDetails(PayEventID));
                // parentXml is assigned only if building and serialising the header succeed; any
                // exception reaches the caller after the finally runs.
                parentXml = SbrConnectUtilsLib.SbrUtils.SerializeToString(typeof(PAYEVNT0002), payEvnt, PAYEVNT0002NameSpaces.GetNameSpaces());

                // Adds one child XML per employee row, in the order the list comes back; an event
                // with no employees gives an empty list.
                foreach (PayEvnt0002EmpView employee in weEvnt0002EmpCtlr.GetWePayEvnt0002EmpList(PayEventID))
                {
                    // Each employee's ETP, allowance and deduction rows are looked up by its
                    // idPayEvntEmp.
                    var etpRecords = weEvnt0002EmpEtpCtlr.GetWePayEvnt0002EmpEtpList(employee.idPayEvntEmp);
                    var allowanceRecords = weEvnt0002EmpAllowanceItemCtlr.GetWePayEvnt0002EmpAllowanceItemList(employee.idPayEvntEmp);
                    var deductionRecords = weEvnt0002EmpDeductionItemCtlr.GetWePayEvnt0002EmpDeductionItemList(employee.idPayEvntEmp);

                    var payEvntEmp = PayEvnt0002Controller.GeneratePayEvntEmpPayloadDb(employee, etpRecords, allowanceRecords, deductionRecords);
                    childXmls.Add(SbrConnectUtilsLib.SbrUtils.SerializeToString(typeof(PAYEVNTEMP0002), payEvntEmp, PAYEVNTEMP0002NameSpaces.GetNameSpaces()));
                }
            }
            finally
            {
                // The four controllers are disposed whether the read succeeds or throws.
                weEvnt0002EmpCtlr.Dispose();
                weEvnt0002EmpEtpCtlr.Dispose();
                weEvnt0002EmpAllowanceItemCtlr.Dispose();
                weEvnt0002EmpDeductionItemCtlr.Dispose();
            }
        }
    }
}
