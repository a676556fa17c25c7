/*
 * Reads payroll periods and pay advice summaries through the payroll session, and stored pay
 * advice PDFs through the common session, then pairs summaries with PDFs into export records.
 * Every attachment query is filtered by a link token that the constructor reads once, so
 * construction must succeed before any PDF lookup. It works in two directions:
 * getAttachmentsForPayAdvicesSummaries starts from summaries and looks up the latest PDF for each
 * one, while getPayAdvicesSummaryForPDFs starts from PDFs returned by getPDFFromId and fetches
 * their matching summaries. Both paths build their records through createExportView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Managers
{
    public class PDFExportManager
    {
        private readonly ISession _commonSession;
        private readonly ISession _payrollSession;
        /// <summary>
        /// Link token from the payroll system table; each attachment query binds it, so only PDFs
        /// tagged with this payroll's token are returned.
        /// </summary>
        private String payrollLinkToken = "";

        public PDFExportManager(ISession payrollSession, ISession commonSession)        
        {
            _commonSession = commonSession;
            _payrollSession = payrollSession;
            var linkTokenSql = _payrollSession.CreateSQLQuery("Select cValue from _rtblSystem where cIdentity = 'Payroll Link Token'")
                .AddScalar("cValue", NHibernateUtil.String);
            // Single() throws when the system table has no row, or more than one row, for this
            // identity, so the manager cannot be built without exactly one token.
            payrollLinkToken = linkTokenSql.List<String>().Single();
        }

        /// <summary>
        /// Returns every period ending on or after the given date, grouped by pay frequency, with
        /// unprocessed periods sorted before processed ones within each frequency.
        /// </summary>
        public List<PeriodEndDatesView> getPeriodEndingDates(DateTime date)
        {
            return _payrollSession.CreateSQLQuery("Select Counter as idPeriodEndDates, PeriodEnd as dPeriodEnd, IsProcessed as bIsProcessed, iPayFrequencyID as iPayFrequencyID, iMonth as iMonth From [PRPeriod] Where PeriodEnd >= :pDate ORDER BY iPayFrequencyID ASC, IsProcessed ASC")
                .AddEntity(typeof(PeriodEndDatesView))
                .SetParameter("pDate", date)
                .List<PeriodEndDatesView>().ToList();
        }

        /// <summary>
        /// The left join keeps advices whose employee row is missing; for those, the ZalsaZo id
        /// column comes back null.
        /// </summary>
        public List<PayAdviceSummaryWithZalsaZoIdView> getPayAdviceSummaries(int iPeriodId)
        {
            return _payrollSession.CreateSQLQuery("select A.idEmployeeAdvice as idPayAdviceSummaryWithZalsaZoId, A.iAdviceNo as iAdviceNo, A.iEmployeeID as iEmployeeId, " +
                " A.dPeriodStart as dPeriodStart, A.dPeriodEnd as dPeriodEnd, A.iPeriodID as iPeriodId, " +
                " A.fTPGross as fTPGross, A.fYTDGross as fYTDGross, " +
                " B.ucEEZalsaZoID as cZalsaZoId " +
                " from _iptblemployeeadvices as A LEFT JOIN _iptblEmployee as B on A.iEmployeeID = B.idEmployee Where iPeriodID = :piPeriodId " +
                "ORDER BY iEmployeeID ASC")                
                .AddEntity(typeof(PayAdviceSummaryWithZalsaZoIdView))
                .SetParameter("piPeriodId", iPeriodId)
                .List<PayAdviceSummaryWithZalsaZoIdView>().ToList();                
        }

        /// <summary>
        /// Advice-number filter: when both bounds are above zero the range is inclusive (min 3 and
        /// max 5 keeps 3, 4 and 5). When only min is above zero there is no upper end. When min is
        /// zero, the default, no advice filter is applied, even if max is set.
        /// </summary>
        public List<PayAdviceSummaryWithZalsaZoIdView> getPayAdviceSummaryByIDs(int iPeriodId, int EmpId, int minAdviceNumber = 0, int maxAdviceNumber = 0)
        {
            var sqlStatement = "select A.idEmployeeAdvice as idPayAdviceSummaryWithZalsaZoId, A.iAdviceNo as iAdviceNo, A.iEmployeeID as iEmployeeId, " +
                " A.dPeriodStart as dPeriodStart, A.dPeriodEnd as dPeriodEnd, A.iPeriodID as iPeriodId, " +
                " A.fTPGross as fTPGross, A.fYTDGross as fYTDGross, " +
                " B.ucEEZalsaZoID as cZalsaZoId " +
                " from _iptblemployeeadvices as A LEFT JOIN _iptblEmployee as B on A.iEmployeeID = B.idEmployee Where iPeriodID = :piPeriodId " +
                " And iEmployeeID = :pEmployeeId";

            if ((minAdviceNumber > 0) && (maxAdviceNumber > 0))
            {
                //If we have minAdvice and MaxAdvice set, we add the additional statments
                sqlStatement += " and A.iAdviceNo >= " + minAdviceNumber.ToString() + " and A.iAdviceNo <= " + maxAdviceNumber.ToString() + "  ";

            }
            else if (minAdviceNumber > 0)
                sqlStatement += " and A.iAdviceNo >= " + minAdviceNumber.ToString() + " ";

            // Ascending advice order makes the first row the lowest-numbered advice in the range
            // and the last row the highest, which getPayAdvicesSummaryForPDFs relies on when it
            // merges them.
            sqlStatement += " ORDER BY iEmployeeID ASC, A.iAdviceNo ASC";

            return _payrollSession.CreateSQLQuery(sqlStatement)
                .AddEntity(typeof(PayAdviceSummaryWithZalsaZoIdView))
                .SetParameter("piPeriodId", iPeriodId)
                .SetParameter("pEmployeeId", EmpId)
                .List<PayAdviceSummaryWithZalsaZoIdView>().ToList();
        }        

        /// <summary>
        /// The join to the per-name maximum iInstance keeps only the newest stored copy of each
        /// attachment name. FirstOrDefault returns the first matching row, or null when nothing
        /// matches for this employee and period.
        /// </summary>
        public PDFAttachmentView getPDFAttachment(int PeriodId, int EmployeeId)
        {
            return _commonSession.CreateSQLQuery("Select A.idAttachment as idPDFAttachment, A.cAttachmentName, A.iEmployeeID, cEmpCode, A.iPeriodID, A.dPeriodStart, A.dPeriodEnd, A.dDateCreated, A.cDocumentType, A.iAdviceNumber, A.nAttachmentContents from [_etblAttachments] A inner join (select cAttachmentName, Max(iInstance) iInstance from [_etblAttachments] group by cAttachmentName) b on a.cAttachmentName = b.cAttachmentName and a.iInstance = b.iInstance Where A.iPeriodID = :pPeriodId And iEmployeeID = :pEmployeeId And cPayrollLinkToken = :pToken")
               .AddEntity(typeof(PDFAttachmentView))
               .SetParameter("pPeriodId", PeriodId)
               .SetParameter("pEmployeeId", EmployeeId)
               .SetParameter("pToken", payrollLinkToken)
               .List<PDFAttachmentView>().FirstOrDefault();
        }

        /// <summary>
        /// Used by getAttachmentsForPayAdvicesSummaries once for each summary; the period, employee
        /// and advice number all come from that summary.
        /// </summary>
        public PDFAttachmentView getPDFAttachment(PayAdviceSummaryWithZalsaZoIdView payAdvice)
        {
            // Grouping takes the largest attachment id per advice, and the subquery then loads
            // only that row's contents, so one PDF per advice is returned even when it was stored
            // more than once. Null when no pay advice PDF exists for this period, employee and
            // advice number.
            return _commonSession.CreateSQLQuery(@"SELECT A.*,
	                                    (SELECT nAttachmentContents 
	                                    FROM [_etblAttachments] B
	                                    WHERE B.idAttachment = A.[idPDFAttachment]) AS nAttachmentContents
                                    FROM (
	                                    SELECT MAX(idAttachment) as [idPDFAttachment], 
		                                    cAttachmentName, iEmployeeID, cEmpCode, iPeriodID, dPeriodStart, dPeriodEnd, dDateCreated, cDocumentType, iAdviceNumber	    
	                                    FROM [_etblAttachments]
	                                    WHERE cPayrollLinkToken = :pToken
		                                    AND iPeriodID = :pPeriodId
		                                    AND iEmployeeID = :pEmployeeId
                                            AND iAdviceNumber = :pAdviceNmber
		                                    AND cDocumentType = 'Pay Advice'
	                                    GROUP BY [iEmployeeID],[iPeriodId],cAttachmentName,cEmpCode, iPeriodID, dPeriodStart, dPeriodEnd, dDateCreated, cDocumentType, iAdviceNumber	
	                                    ) AS A
                                    ORDER BY A.[iPeriodId] desc, A.[dDateCreated] desc, A.[iEmployeeID], A.iAdviceNumber")
               .AddEntity(typeof(PDFAttachmentView))
               .SetParameter("pPeriodId", payAdvice.PeriodId)
               .SetParameter("pEmployeeId", payAdvice.EmployeeId)
               .SetParameter("pAdviceNmber", payAdvice.AdviceNo)
               .SetParameter("pToken", payrollLinkToken)
               .List<PDFAttachmentView>().FirstOrDefault();
        }

        /// <summary>
        /// Returns the highest-id Pay Advice PDF per group among ids greater than lastPdfId, so
        /// passing the largest id already handled yields only newer PDFs. The grouping includes the
        /// creation date and the other listed columns, so copies that differ in any of them stay as
        /// separate rows. Ordering by employee, period end and advice number places each employee's
        /// PDFs for a period next to each other in advice order.
        /// </summary>
        public List<PDFAttachmentView> getPDFFromId(int lastPdfId)
        {
            return _commonSession.CreateSQLQuery(@"SELECT A.*,
	                                     (SELECT nAttachmentContents 
	                                    FROM [_etblAttachments] B
	                                    WHERE B.idAttachment = A.[idPDFAttachment]) AS nAttachmentContents
                                    FROM (
	                                    SELECT MAX(idAttachment) as [idPDFAttachment], 
		                                    cAttachmentName, iEmployeeID, cEmpCode, iPeriodID, dPeriodStart, dPeriodEnd, dDateCreated, cDocumentType, iAdviceNumber	    
	                                    FROM [_etblAttachments]
	                                    WHERE idAttachment > :pLastPdfId
		                                    AND cPayrollLinkToken = :pToken
		                                    AND cDocumentType = 'Pay Advice'
	                                    GROUP BY [iEmployeeID],[iPeriodId], cAttachmentName, cEmpCode, iPeriodID, dPeriodStart, dPeriodEnd, dDateCreated, cDocumentType, iAdviceNumber	
	                                    ) AS A
                                    ORDER BY A.iEmployeeID, A.dPeriodEnd, A.iAdviceNumber")
               .AddEntity(typeof(PDFAttachmentView))
               .SetParameter("pLastPdfId", lastPdfId)
               .SetParameter("pToken", payrollLinkToken)
               .List<PDFAttachmentView>().ToList();
        }

        /// <summary>
        /// Summaries with no stored PDF are dropped, so the result can be shorter than the input.
        /// Each summary runs its own query against the common session, and an empty input returns
        /// an empty list.
        /// </summary>
        public List<PDFExportView> getAttachmentsForPayAdvicesSummaries(List<PayAdviceSummaryWithZalsaZoIdView> payAdvicesList)
        {
            List<PDFExportView> exportList = new List<PDFExportView>();
            if (payAdvicesList.Any())
            {
                payAdvicesList.ForEach(payAdv =>
                {
                    PDFAttachmentView pdfData = getPDFAttachment(payAdv);

                    //Only return the summary record if the pdf data is available
                    if (pdfData != null)
                    {
                        exportList.Add(createExportView(payAdv, pdfData));
                    }
                });
            }
            return exportList;
        }

        /// <summary>
        /// Expects the ordering produced by getPDFFromId. Each PDF covers the advices from its own
        /// advice number up to one below the next PDF's number for the same employee and period
        /// end. The last PDF in such a run has no upper bound.
        /// </summary>
        public List<PDFExportView> getPayAdvicesSummaryForPDFs(List<PDFAttachmentView> attachmentList)
        {
            List<PDFExportView> exportList = new List<PDFExportView>();
            for (int i = 0; i < attachmentList.Count; i++)
            {
                PDFAttachmentView attach = attachmentList[i];
                var maxAdviceNmber = 0; 
                // Neighbours are compared on employee and period end, while the summary query
                // below filters on the attachment's period id.
                if ((i + 1 < attachmentList.Count) && ((attach.EmployeeID == attachmentList[i + 1].EmployeeID) && (attach.PeriodEnd == attachmentList[i + 1].PeriodEnd)))
                {
                    // Example: PDFs numbered 2 and 5 for the same employee and period end give
                    // ranges 2–4 and 5 upward. If both PDFs carry the same number, max falls below
                    // min, no summary matches, and the PDF is skipped.
                    maxAdviceNmber = attachmentList[i + 1].AdviceNumber - 1;
                }

                // An attachment advice number of zero turns off the range filter, so all of that
                // employee's advices for the period are returned.
                List <PayAdviceSummaryWithZalsaZoIdView> payAdviceList = getPayAdviceSummaryByIDs(attach.PeriodId, attach.EmployeeID, attach.AdviceNumber, maxAdviceNmber);
                if (payAdviceList.Count > 0)
                {
                    // The lowest-numbered advice is the one exported. Later advices in the range
                    // add their period gross to its TPGross, and YTDGross takes the last advice's
                    // value. Example: gross 100 then 50, with YTD 1000 then 1050, exports TPGross
                    // 150 and YTDGross 1050.
                    var advice = payAdviceList[0];
                    if (payAdviceList.Count > 0)
                    {
                        for (int j = 1; j < payAdviceList.Count; j++)
                        {
                            var pa = payAdviceList[j];
                            advice.TPGross = advice.TPGross + pa.TPGross;
                            advice.YTDGross = pa.YTDGross;

                        }
                    }

                    // The advice number, employee and period fields of the record all come from
                    // the first advice in the range.
                    exportList.Add(createExportView(advice, attach));
                }
            }            
            return exportList;
        }

        /// <summary>
        /// The attachment supplies the id, file name parts, contents, document type and pay date;
        /// the summary supplies the advice number, employee id, gross and period fields.
        /// </summary>
        public PDFExportView createExportView(PayAdviceSummaryWithZalsaZoIdView payAdviceSmmaryData, PDFAttachmentView PDFAttachmentData)
        {
            PDFExportView exportView = new PDFExportView();

            exportView.idZalsaZoPDFExport = PDFAttachmentData.idPDFAttachment;
            exportView.DateCreated = PDFAttachmentData.DateCreated;
            exportView.EmpCode = PDFAttachmentData.EmpCode;            
            // Example: attachment id 42 gives Pay_Slip_<creation date as yyyy_MM_dd>_42.PDF, so
            // the file name is unique per attachment id.
            exportView.FileName = "Pay_Slip_" + exportView.DateCreated.ToString("yyyy_MM_dd") + "_" + PDFAttachmentData.idPDFAttachment.ToString() + ".PDF";
            exportView.FileType = PDFAttachmentData.DocumentType;
            exportView.PayDate = PDFAttachmentData.PeriodEnd;
            // The pay advice date is parsed from the attachment name after lowercasing it and
            // removing the pay_slip_ prefix and the .pdf suffix. Convert.ToDateTime uses the
            // current culture and throws FormatException when what remains is not a date.
            exportView.PayAdviceDate = Convert.ToDateTime(PDFAttachmentData.attachmentName.ToLower().Replace("pay_slip_", String.Empty).Replace(".pdf", String.Empty));
            exportView.PDFContents = PDFAttachmentData.AttachmentContents;            

            exportView.AdviceNumber = payAdviceSmmaryData.AdviceNo;
            exportView.EmpId = payAdviceSmmaryData.EmployeeId;
            exportView.GrossPay = payAdviceSmmaryData.TPGross;
            exportView.PeriodEnd = payAdviceSmmaryData.PeriodEnd;
            exportView.PeriodID = payAdviceSmmaryData.PeriodId;
            exportView.PeriodStart = payAdviceSmmaryData.PeriodStart;
            exportView.ZalsaZoId = payAdviceSmmaryData.ZalsaZoId;

            return exportView;
        }
    }
}
