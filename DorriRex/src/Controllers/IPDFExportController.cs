/*
 * Declares, without implementing it, a PDF export contract. A date yields period end dates and a
 * period id yields pay advice summaries. Summaries yield export views, and an int PDF id yields
 * attachments that map back to export views.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using AutoMapper;
using DorriRex.Entities;
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using NHibernate.Linq;
using WebApiViewModels.PayrollViewModels;
using Enums = WebApiViewModels.Enums;

namespace DorriRex.Controllers
{
    public interface IPDFExportController
    {
        List<PeriodEndDatesView> getPeriodEndDates(DateTime date);
        List<PayAdviceSummaryWithZalsaZoIdView> getPayAdviceSummaries(int iPeriodId);
        List<PDFExportView> getAttachmentsForPayAdvicesSummaries(List<PayAdviceSummaryWithZalsaZoIdView> payAdvicesList);
        List<PDFAttachmentView> getPDFFromId(int lastPdfId);
        List<PDFExportView> getPayAdvicesSummaryForPDFs(List<PDFAttachmentView> attachmentList);
    }
}
