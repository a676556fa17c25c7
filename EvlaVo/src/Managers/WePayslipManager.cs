/*
 * Loads the pay advice PDFs of one batch with a single native SQL query whose rows are mapped to
 * PayAdvicePDFView entities. An inner query groups each payslip in the batch with its totals and
 * its bank, cash and non-bank EFT audit ids. An outer query turns those ids into a pay advice date
 * and joins the stored PDF bytes back in.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;

namespace EvlaVo.Managers
{
    public class WePayslipManager
    {
        private readonly ISession _session;

        public WePayslipManager(ISession session)
        {
            _session = session;
        }

        public List<PayAdvicePDFView> GetPayAdvicesFromBatchId(int batchId)
        {
            // PayAdviceDate takes the latest EFTDate of the non-bank audit if there is one, else
            // of the cash audit, else of the bank audit, and falls back to today's Date() when all
            // three are null. For example, a payslip with only a bank audit gets that audit's
            // latest EFTDate. The inner query also sets AdviceNumber to PayType plus one, sets
            // PeriodId to 1 and sums Super from paysliptotals. MAX collapses several audit rows
            // per payslip into one id. The iif, Date() and nested join parentheses follow Access
            // SQL syntax.
            IList<PayAdvicePDFView> payAdvicePDFView = _session.CreateSQLQuery(
                @"
                Select idPayAdvicePDF, qry.EmpCode, qry.AdviceNumber, qry.PeriodStart, qry.PeriodEnd, qry.PeriodId, qry.DateCreated, qry.TotalGross, qry.TotalSuper, 
                iif(NoBankEFTAudit is null, 
                    iif(CashEFTAudit is null, 
                        iif(BankEFTAudit is null, 
                        Date(), 
                        (select max(EFTDate) from EFTAudit where EFTAudit.Id = BankEFTAudit)), 
                            (select max(EFTDate) from EFTAudit where EFTAudit.Id = CashEFTAudit)),
                                (select max(EFTDate) from EFTAudit where EFTAudit.Id = NoBankEFTAudit)) as PayAdviceDate, qry.TotalNet, qry.TotalTax, pp.PdfData as PDFContents
                from

                (


                Select PayslipPDF.Payslipid as idPayAdvicePDF, EmployeeNO as EmpCode, Payslip.PayType + 1 as AdviceNumber, PayslipPDF.PeriodStart, 
	                PayslipPDF.PeriodEnding as PeriodEnd, 1 as PeriodId, Date() as DateCreated, Gross as TotalGross, (select sum(Super) from paysliptotals where payslipid = PayslipPDF.Payslipid) as TotalSuper,
                     max(ea1.EFTAuditId) as NoBankEFTAudit, max(ea2.EFTAuditId)  as CashEFTAudit, max(EftAuditEmpBank.EFTAuditId) as BankEFTAudit,
	                
                    Net as TotalNet, Tax as TotalTax
                from 
                (
                    (
                        (
                            (
                                (
				                    (
					                    (
						                    PayslipPDF
					                    )
				                    )
				                    inner join Payslip on Payslip.id = PayslipPDF.PayslipId
                                )
                                left join EftAuditEmpNonBank as ea2 on payslip.id = ea2.payslipid 
                            )
                            left join payslipbank on payslipbank.payslipid = payslip.id
	                    )
	                    left join EftAuditEmpBank on payslipbank.id = EftAuditEmpBank.payslipbankid
                    )
                    left join EftAuditEmpNonBank as ea1 on payslipbank.id = ea1.payslipbankid 
                )
                where PayslipPDF.BatchId = :pBatchId
                group by PayslipPDF.Payslipid, EmployeeNO, Payslip.PayType, PeriodStart, 
	                PayslipPDF.PeriodEnding, Gross, Net, Tax
                ) as qry
                inner join PayslipPDF pp on pp.PayslipId = qry.idPayAdvicePDF
                where pp.BatchId = :pBatchId
                "
                )
                .AddEntity(typeof(PayAdvicePDFView))
                .SetParameter("pBatchId", batchId)
                .List<PayAdvicePDFView>();
            
            // An empty batch yields null rather than an empty list, so callers must check for
            // null.
            if (!payAdvicePDFView.Any()) return null;
            return payAdvicePDFView.ToList();
        }
    }
}
