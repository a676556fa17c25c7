/*
 * Opens one session on the common database and one on the payroll database, hands both to a
 * PDFExportManager, and forwards every query to it. The parameter and return types let the calls
 * be chained. Period end dates for a date lead to pay advice summaries for a period id, and those
 * summaries lead to their PDF attachments. In the other direction, a PDF id gives attachments, and
 * those attachments map back to summaries. Dispose rolls back any open transaction on each
 * session, closes and disposes it, then clears the manager.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Controllers
{
    public class PDFExportController : IPDFExportController
    {

        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory CommonContext;
        public ISessionFactory PayrollContext;
        public PDFExportManager ZalsaZoPDFExportManager;
        public readonly ISession CommonSession;
        public readonly ISession PayrollSession;

        public PDFExportController()
        {

        }

        /// <summary>
        /// The common session is opened before the payroll session, but the manager takes them in
        /// the opposite order: payroll first, then common.
        /// </summary>
        public PDFExportController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            CommonContext = Helper.CreateCommonSession(ValbedorDbContext);
            PayrollContext = Helper.CreatePayrollSession(ValbedorDbContext);
            CommonSession = CommonContext.OpenSession();
            PayrollSession = PayrollContext.OpenSession();
            ZalsaZoPDFExportManager = new PDFExportManager(PayrollSession, CommonSession);
        }

        public void Dispose()
        {
            if (CommonSession != null)
            {
                if (CommonSession.Transaction.IsActive)
                {
                    CommonSession.Transaction.Rollback();
                }
                CommonSession.Close();
                CommonSession.Dispose();
            }


            if (PayrollSession != null)
            {
                if (PayrollSession.Transaction.IsActive)
                {
                    PayrollSession.Transaction.Rollback();
                }
                PayrollSession.Close();
                PayrollSession.Dispose();
            }

            // After this, every get method throws NullReferenceException.
            this.ZalsaZoPDFExportManager = null;
        }

        public List<PeriodEndDatesView> getPeriodEndDates(DateTime date)
        {
            return ZalsaZoPDFExportManager.getPeriodEndingDates(date);
        }

        public List<PayAdviceSummaryWithZalsaZoIdView> getPayAdviceSummaries(int iPeriodId)
        {
            return ZalsaZoPDFExportManager.getPayAdviceSummaries(iPeriodId);

        }

        /// <summary>
        /// Takes the list that getPayAdviceSummaries returns.
        /// </summary>
        public List<PDFExportView> getAttachmentsForPayAdvicesSummaries(List<PayAdviceSummaryWithZalsaZoIdView> payAdvicesList)
        {
            return ZalsaZoPDFExportManager.getAttachmentsForPayAdvicesSummaries(payAdvicesList);
        }

        public List<PDFAttachmentView> getPDFFromId(int id)
        {
            return ZalsaZoPDFExportManager.getPDFFromId(id);
        }

        /// <summary>
        /// Takes the list that getPDFFromId returns and maps it back to export views.
        /// </summary>
        public List<PDFExportView> getPayAdvicesSummaryForPDFs(List<PDFAttachmentView> attachmentList)
        {
            return ZalsaZoPDFExportManager.getPayAdvicesSummaryForPDFs(attachmentList);
        }
    }
}
