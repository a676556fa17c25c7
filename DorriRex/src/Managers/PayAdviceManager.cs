/*
 * Serves pay advice data by joining payroll records, read through one NHibernate session, with
 * stored pay advice PDF attachments, read through a second session. The constructor reads a link
 * token from the payroll database. GetPayAdvicePDFIds and GetPayAdvicePDFDetails pass that token
 * as pDbToken to the attachment queries, while GetPayAdvicePDFEmpChangedSince and
 * GetPayAdvicePDFSingle fetch it again through Helper. The two GetPayAdviceSummary overloads page
 * in memory: they fetch every candidate row, walk the list counting matches, and run a further
 * per-row query only for rows inside the requested page window. Most SQL text comes from
 * ResourceHelper, with values bound as named parameters.
 */
using DorriRex.Utils;
using NHibernate;
using NHibernate.Util;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;
using WebUtils.Utils;
using System;

namespace DorriRex.Managers
{
    /// <summary>
    /// Needs both sessions at construction, and the payroll session must already reach a database
    /// holding the link token row.
    /// </summary>
    public class PayAdviceManager
    {
        /// <summary>
        /// Payroll session, used for employee, period and summary queries and for reading the link
        /// token.
        /// </summary>
        private readonly ISession _session;
        /// <summary>
        /// Second session, used for every query against the _etblAttachments table and the other
        /// PDF queries.
        /// </summary>
        private readonly ISession _commonSession;
        /// <summary>
        /// Filled once in the constructor and reused by the PDF id and detail queries for the life
        /// of this instance.
        /// </summary>
        private string payrollLinkToken = "";


        public PayAdviceManager(ISession session, ISession commonSession)
        {
            _session = session;
            _commonSession = commonSession;
            // Single() throws unless exactly one 'Payroll Link Token' row exists, so construction
            // fails when the row is missing or duplicated.
            payrollLinkToken = _session.CreateSQLQuery(@"Select cValue from _rtblSystem where cIdentity = 'Payroll Link Token'").AddScalar("cValue", NHibernateUtil.String).List<string>().Single();
        }

        /// <summary>
        /// Lists summaries for a period end range that have a matching PDF. A summary counts only
        /// when a PDF shares its EmployeeId, PeriodId and PayAdviceNumber. Summaries without a PDF
        /// are neither returned nor counted.
        /// </summary>
        public PagedObject<PayAdviceSummaryView> GetPayAdviceSummary(DateTime periodEndDateFrom, DateTime periodEndDateTo, string empCode = "", int page = 1, int pageSize = 10)
        {
            var result = new PagedObject<PayAdviceSummaryView>();
            // When no PDFs exist in the range, the summary query is skipped entirely and an empty
            // page is returned.
            var pdfs = GetPayAdvicePDFIds(periodEndDateFrom, periodEndDateTo, empCode);
            if (pdfs.Count == 0)
            {
                result.PageInfo = new PagedListPageInfo();
                result.PageInfo.TotalCount = 0;
                result.PageInfo.TotalPages = 0;
                result.PageInfo.CountThisPage = 0;
                result.Items = new List<PayAdviceSummaryView>();
            }
            else
            {
                // Zero-based inclusive window over the matched rows; for example page 2 with
                // pageSize 10 gives fromIndex 10 and toIndex 19. pageSize must be above zero,
                // since it later divides the match count.
                int fromIndex = (page - 1) * pageSize;
                int toIndex = (page * pageSize) - 1;

                var pays = GetPayAdviceSummaryIds(periodEndDateFrom, periodEndDateTo, empCode);
                if (pays.Count == 0)
                {
                    result.PageInfo = new PagedListPageInfo();
                    result.PageInfo.TotalCount = 0;
                    result.PageInfo.TotalPages = 0;
                    result.PageInfo.CountThisPage = 0;
                    result.Items = new List<PayAdviceSummaryView>();
                }
                else
                {
                    result.Items = new List<PayAdviceSummaryView>();
                    int index = 0;
                    foreach (var pay in pays)
                    {
                        // Scans the whole PDF list for each summary. Sorting newest DateCreated
                        // first makes First() below pick the latest PDF when several match.
                        var pdf = pdfs.Where(p => p.EmployeeId == pay.EmployeeId &&
                            p.PeriodId == pay.PeriodId &&
                            p.PayAdviceNumber == pay.PayAdviceNumber).OrderByDescending(p => p.DateCreated);
                        // Unmatched summaries fall through here without advancing index, so they
                        // shift no later row into or out of the window.
                        if (pdf.Count() > 0)
                        {
                            // Only rows inside the window cost an extra query, because each needs
                            // a full summary loaded by its id.
                            if (index >= fromIndex && index <= toIndex)
                            {
                                var pdfSingle = pdf.First();
                                var paySingle = GetSinglePayAdviceSummary(pay.idPayAdviceSummaryIds);
                                // The summary takes its advice date and PDF id from the chosen
                                // PDF, not from the summary query.
                                paySingle.PayAdviceDate = pdfSingle.DateCreated;
                                paySingle.PayAdvicePDFId = pdfSingle.idAttachment;
                                result.Items.Add(paySingle);
                            }
                            // index keeps counting past the window, so after the loop it holds the
                            // matched total across all pages.
                            index++;
                        }
                    }

                    int totalCount = index;
                    // Ceiling division; for example 23 matches with pageSize 10 gives 2 here, then
                    // the remainder 3 adds a third page.
                    int totalPages = index / pageSize;
                    if (index % pageSize > 0)
                    {
                        totalPages += 1;
                    }

                    result.PageInfo = new PagedListPageInfo();
                    result.PageInfo.TotalCount = totalCount;
                    result.PageInfo.TotalPages = totalPages;
                    result.PageInfo.CountThisPage = result.Items.Count;
                }
            }

            // Runs for every branch. When TotalPages is 0, HasNextPage is false for any page of 1
            // or more.
            result.PageInfo.Page = page;
            result.PageInfo.PageSize = pageSize;
            result.PageInfo.HasNextPage = page < result.PageInfo.TotalPages;
            result.PageInfo.HasPreviousPage = page > 1;
            return result;
        }

        /// <summary>
        /// Pages PDFs changed since a date, optionally restricted to one pay frequency. Each PDF is
        /// one row, and its summary is looked up by employee, period and advice number.
        /// </summary>
        public PagedObject<PaymentDetailView> GetPayAdviceSummary(DateTime changedSince, string payFrequency, int page = 1, int pageSize = 10) 
        {
            PagedObject<PaymentDetailView> result = new PagedObject<PaymentDetailView>();
            result.Items = new List<PaymentDetailView>();
            List<PayAdvicePDFDetailView> pdfs = GetPayAdvicePDFDetails(changedSince);
            if (!string.IsNullOrEmpty(payFrequency))
            {
                List<PayPeriodDetailView> periods = GetPayPeriodDetails();
                // Inner join on period id, so a PDF whose PeriodId matches no returned period is
                // dropped. A period id returned twice would yield that PDF twice.
                pdfs = pdfs
                    .Join(periods, pdf => pdf.PeriodId, period => period.PeriodID, (pdf, period) => new { pdf = pdf, period = period })
                    .Where(a => a.period.PayFrequencyCode == payFrequency)
                    .Select(a => a.pdf)
                    .ToList();
            }
            // Items was already set to an empty list above, so this branch only fills PageInfo.
            if (pdfs.Count == 0)
            {
                result.PageInfo = new PagedListPageInfo();
                result.PageInfo.TotalCount = 0;
                result.PageInfo.TotalPages = 0;
                result.PageInfo.CountThisPage = 0;
            }
            else
            {
                int fromIndex = (page - 1) * pageSize;
                int toIndex = (page * pageSize) - 1;

                int index = 0;
                foreach (var pdf in pdfs)
                {
                    // The window is taken in the order GetPayAdvicePDFDetails returns rows, and
                    // only in-window rows trigger the summary query.
                    if (index >= fromIndex && index <= toIndex)
                    {
                        // A missing summary yields an empty view rather than null, so
                        // GetPaymentDetail always receives an object.
                        var paySingle = GetSinglePayAdviceSummary(pdf.EmployeeId, pdf.PeriodId, pdf.PayAdviceNumber);
                        var paymentDetail = GetPaymentDetail(paySingle, pdf);
                        result.Items.Add(paymentDetail);
                    }
                    index++;
                }
                // Sorting happens after the window is cut, so it orders rows within this page
                // only, not across pages.
                result.Items = result.Items.OrderBy(c => c.EmpCode).ThenBy(c => c.PeriodEnd).ThenBy(c => c.PayAdviceNumber).ToList();

                int totalCount = index;
                int totalPages = index / pageSize;
                if (index % pageSize > 0)
                {
                    totalPages += 1;
                }

                result.PageInfo = new PagedListPageInfo();
                result.PageInfo.TotalCount = totalCount;
                result.PageInfo.TotalPages = totalPages;
                result.PageInfo.CountThisPage = result.Items.Count;
            }

            result.PageInfo.Page = page;
            result.PageInfo.PageSize = pageSize;
            result.PageInfo.HasNextPage = page < result.PageInfo.TotalPages;
            result.PageInfo.HasPreviousPage = page > 1;
            return result;
        }

        /// <summary>
        /// Uses the period end date of the employee's unprocessed period as the upper bound of the
        /// range, falling back to today when there is none. It returns the first page of 10,
        /// because no paging arguments are passed on.
        /// </summary>
        public PagedObject<PayAdviceSummaryView> GetPayAdviceSummaryChangedSince(DateTime periodEndDateFrom, DateTime periodEndDateTo, string empCode = "")
        {
            var sqlNextPeriodEnd = @"Select PeriodEnd from PRPeriod 
                            inner join _iptblEmployee on PRPeriod.iPayFrequencyID = _iptblEmployee.iPayFrequencyID 
                            where _iptblEmployee.cEmpCode = :pEmpCode and IsProcessed =0";
            // FirstOrNull yields null for no rows. With several unprocessed periods it takes
            // whichever row the unordered query returns first.
            var periodEnd = _session.CreateSQLQuery(sqlNextPeriodEnd).SetParameter("pEmpCode", empCode).List().FirstOrNull();
            DateTime periodEndDateNext;
            if (periodEnd == null)
            {
                periodEndDateNext = DateTime.Today;
            }
            else
            {
                periodEndDateNext = (DateTime)periodEnd;
            }

            return GetPayAdviceSummary(periodEndDateFrom, periodEndDateNext, empCode);

        }

        /// <summary>
        /// Always returns a list, empty when the query finds nothing, so callers can check Count
        /// without a null test.
        /// </summary>
        public List<PayAdviceSummaryIdsView> GetPayAdviceSummaryIds(DateTime PeriodEndDateFrom, DateTime PeriodEndDateTo, string empCode = "")
        {
            var sql = ResourceHelper.SpAPIPayAdviceSummaryIdsView;
            IList<PayAdviceSummaryIdsView> results = _session.CreateSQLQuery(sql).AddEntity(typeof(PayAdviceSummaryIdsView)).SetParameter("pPeriodEndDateFrom", PeriodEndDateFrom)
                        .SetParameter("pPeriodEndDateTo", PeriodEndDateTo)
                        .SetParameter("pEmpCode", empCode).List<PayAdviceSummaryIdsView>();
            if (results.Count == 0) 
            {
                return new List<PayAdviceSummaryIdsView>();
            }
            else
            {
                return results.ToList();
            }
        }

        /// <summary>
        /// Same contract as the overload above, but filtered by change date and pay frequency.
        /// </summary>
        public List<PayAdviceSummaryIdsView> GetPayAdviceSummaryIds(DateTime changedSince, string payFrequency)
        {
            var sql = ResourceHelper.SpAPIPayAdviceSummaryIdsAfterChangedSinceView;
            IList<PayAdviceSummaryIdsView> results = _session.CreateSQLQuery(sql).AddEntity(typeof(PayAdviceSummaryIdsView)).SetParameter("pChangedSince", changedSince)
                        .SetParameter("pPayFrequency", payFrequency)
                        .List<PayAdviceSummaryIdsView>();
            if (results.Count > 0)
            {
                return results.ToList();
            }
            else
            {
                return new List<PayAdviceSummaryIdsView>();
            }
        }

        /// <summary>
        /// Returns a blank PayAdviceSummaryView when the id is not found. Single() still throws if
        /// the query returns more than one row.
        /// </summary>
        public PayAdviceSummaryView GetSinglePayAdviceSummary(int idEmployeeAdvice)
        {
            var sql = ResourceHelper.SpAPISinglePayAdviceSummaryView;

            IList<PayAdviceSummaryView> results = _session.CreateSQLQuery(sql).AddEntity(typeof(PayAdviceSummaryView)).SetParameter("pidEmployeeAdvice", idEmployeeAdvice).List<PayAdviceSummaryView>();
            if (results.Count == 0)
            {
                return new PayAdviceSummaryView();
            }
            else
            {
                return results.Single();
            }

        }

        /// <summary>
        /// Same empty-view and single-row rules as the id-based overload, keyed on employee, period
        /// and advice number.
        /// </summary>
        public PayAdviceSummaryView GetSinglePayAdviceSummary(int employeeId, int periodId, int payAdviceNumber)
        {
            var sql = ResourceHelper.SpAPISinglePayAdviceSummaryByParamsView;

            IList<PayAdviceSummaryView> results = _session.CreateSQLQuery(sql).AddEntity(typeof(PayAdviceSummaryView))
                .SetParameter("pEmployeeID", employeeId)
                .SetParameter("pPeriodId", periodId)
                .SetParameter("pAdviceNumber", payAdviceNumber).List<PayAdviceSummaryView>();
            if (results.Count == 0)
            {
                return new PayAdviceSummaryView();
            }
            else
            {
                return results.Single();
            }

        }

        /// <summary>
        /// Paging is done in SQL here, unlike the summary overloads. The total row count comes from
        /// a separate count query and is passed to PagedListMapper.
        /// </summary>
        public PagedObject<PayAdvicePDFView> GetPayAdvicePDF(DateTime? periodEndDateFrom = null, DateTime? periodEndDateTo = null, int page = 1, int pageSize = 10)
        {
            var pSql = ResourceHelper.SpAPIPayAdvicePDFView;
            // The text placeholder @Top is replaced before binding. Because pageSize is an int,
            // only digits enter the SQL.
            pSql = pSql.Replace("@Top", pageSize.ToString());
            // The employee code is bound as null and the advice number as 0, so this query is not
            // narrowed to one employee or advice.
            IList<PayAdvicePDFView> results = _commonSession.CreateSQLQuery(pSql).AddEntity(typeof(PayAdvicePDFView))
                .SetParameter("periodEndDateFrom", periodEndDateFrom)
                .SetParameter("periodEndDateTo", periodEndDateTo)
                .SetParameter("page", page)
                .SetParameter("pEmpCode", null)
                .SetParameter("payAdviceNumber", 0)
                .SetParameter("pageSize", pageSize).List<PayAdvicePDFView>();

            // The total counts the pay advices of the whole period range, as the paging does.
            int actuallRowCount = _commonSession.CreateSQLQuery("select count(*) from _etblAttachments where cDocumentType = 'Pay Advice' and dPeriodEnd between :periodEndDateFrom and :periodEndDateTo")
                .SetParameter("periodEndDateFrom", periodEndDateFrom)
                .SetParameter("periodEndDateTo", periodEndDateTo).List<int>()[0];

            return PagedListMapper.NHibernateListToPagedObject(results, page, pageSize, actuallRowCount);
        }

        /// <summary>
        /// Fetches every pay advice attachment with idAttachment above the given id, including its
        /// contents. Passing the highest id already seen returns only newer rows.
        /// </summary>
        public List<PayAdvicePDFView> GetPayAdvicePDF(int id)
        {
            var sql = "Select idAttachment, cEmpCode, iAdviceNumber, dPeriodStart, dPeriodEnd, iPeriodID, dDateCreated, nAttachmentContents " +
                   "   From _etblAttachments " +
                   "   where cDocumentType = 'Pay Advice' and idAttachment > :pId";

            IList<PayAdvicePDFView> results = _commonSession.CreateSQLQuery(sql).AddEntity(typeof(PayAdvicePDFView))
                        .SetParameter("pId", id)
                        .List<PayAdvicePDFView>();
            return results.ToList();
        }

        /// <summary>
        /// The empCode and the stored link token are bound together, so the PDF rows are scoped by
        /// that token.
        /// </summary>
        public List<PayAdvicePDFIdsView> GetPayAdvicePDFIds(DateTime periodEndDateFrom, DateTime periodEndDateTo, string empCode = "")
        {
            var pSql = ResourceHelper.SpAPIPayAdvicePDFIdsView;

            IList<PayAdvicePDFIdsView> results = _commonSession.CreateSQLQuery(pSql).AddEntity(typeof(PayAdvicePDFIdsView))
                        .SetParameter("pFROMDate", periodEndDateFrom)
                        .SetParameter("pToDate", periodEndDateTo)
                        .SetParameter("pEmpCode", empCode)
                        .SetParameter("pDbToken", payrollLinkToken)
                        .List<PayAdvicePDFIdsView>();
            return results.ToList();
        }

        /// <summary>
        /// Unlike the summary queries, this returns the attachment list with no paging, which the
        /// frequency overload pages in memory.
        /// </summary>
        public List<PayAdvicePDFDetailView> GetPayAdvicePDFDetails(DateTime changedSince)
        {
            var pSql = ResourceHelper.SpAPIPayAdvicePDFDetailsAfterChangedSinceView;

            IList<PayAdvicePDFDetailView> results = _commonSession.CreateSQLQuery(pSql).AddEntity(typeof(PayAdvicePDFDetailView))
                        .SetParameter("pChangedSince", changedSince)
                        .SetParameter("pDbToken", payrollLinkToken)
                        .List<PayAdvicePDFDetailView>();
            return results.ToList();
        }

        /// <summary>
        /// Reads every pay period from the payroll session. It is used only to map a PDF's PeriodId
        /// to a pay frequency code.
        /// </summary>
        public List<PayPeriodDetailView> GetPayPeriodDetails()
        {
            var pSql = ResourceHelper.SpAPIPayPeriodDetailsView;

            IList<PayPeriodDetailView> results = _session.CreateSQLQuery(pSql).AddEntity(typeof(PayPeriodDetailView))
                .List<PayPeriodDetailView>();
            return results.ToList();
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing matches, so callers must test for
        /// null.
        /// </summary>
        public List<PayAdvicePDFView> GetPayAdvicePDFEmpChangedSince(string empCode, DateTime? changedSince = null)
        {
            // Reads the token through Helper on each call instead of reusing the field set in the
            // constructor.
            var sqlPayLinkToken = Helper.GetPayrollLinkToken(_session);

            // Clearing evicts entities already tracked by the common session. This way AddEntity
            // maps fresh row values instead of handing back instances cached by earlier queries
            // with the same identifiers.
            _commonSession.Clear();

            var pSql = ResourceHelper.SpAPISinglePayAdvicePDFChangedBy;

            IList<PayAdvicePDFView> results = _commonSession.CreateSQLQuery(pSql).AddEntity(typeof(PayAdvicePDFView))
                .SetParameter("pEmpCode", empCode)
                .SetParameter("pDbToken", sqlPayLinkToken)
                .SetParameter("pChangedSince", changedSince)
                .List<PayAdvicePDFView>();
            if (results.Count > 0)
            {
                return results.ToList();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Finds one PDF by employee and period end, optionally narrowed by advice number, creation
        /// date or PDF id. It returns null when none match.
        /// </summary>
        public PayAdvicePDFView GetPayAdvicePDFSingle(string empCode, DateTime periodEndDate, int? adviceNumber = null, DateTime? adviceDate = null, int? payAdvicePDFId = null)
        {
            // Ordering by idEmployeeAdvice descending makes FirstOrNull pick the period of the
            // employee's most recent advice with that period end.
            var sqlPeriodId = @"select iPeriodID from _iptblEmployeeAdvices 
                    inner join _eivPeriods on _eivPeriods.Counter = _iptblEmployeeAdvices.iPeriodID
                    where _eivPeriods.[Period End] = :pPeriodEnd and iEmployeeID = 
                    (select idEmployee from _iptblEmployee where cEmpCode = :pEmpCode) order by idEmployeeAdvice DESC";
            var periodId = _session.CreateSQLQuery(sqlPeriodId).SetParameter("pEmpCode", empCode).SetParameter("pPeriodEnd", periodEndDate).List().FirstOrNull();
            if (periodId == null)
            {
                // -1 stands in for the period id when the lookup finds nothing, and it is bound as
                // pPeriodId below.
                periodId = -1;
            }
            else
            {
                periodId = (int)periodId;
            }

            var sqlPayLinkToken = Helper.GetPayrollLinkToken(_session);

            // Cleared for the same reason as in GetPayAdvicePDFEmpChangedSince, so the PDF row is
            // read fresh.
            _commonSession.Clear();

            var pSql = ResourceHelper.SpAPISinglePayAdvicePDFView;

            IList<PayAdvicePDFView> results = _commonSession.CreateSQLQuery(pSql).AddEntity(typeof(PayAdvicePDFView))
                .SetParameter("pEmpCode", empCode)
                .SetParameter("pPeriodEndDate", periodEndDate)
                .SetParameter("pAdviceNumber", adviceNumber)
                .SetParameter("pDbToken", sqlPayLinkToken)
                .SetParameter("pDateCreated", adviceDate)
                .SetParameter("pPayAdvicePDFId", payAdvicePDFId)
                .SetParameter("pPeriodId", periodId)
                .List<PayAdvicePDFView>();

            // Takes the first row the query returns, or null when none match.
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Builds one API row from a summary and its PDF detail. Where both sources supply a field,
        /// the later PDF assignment wins.
        /// </summary>
        private PaymentDetailView GetPaymentDetail(PayAdviceSummaryView payAdviceSummary, PayAdvicePDFDetailView payAdvicePDFDetail)
        {
            PaymentDetailView result = new PaymentDetailView();
            result.idPayAdviceSummary = payAdviceSummary.idPayAdviceSummary;
            result.PayAdvicePDFId = payAdviceSummary.PayAdvicePDFId;
            result.EmpCode = payAdviceSummary.EmpCode;
            result.PayAdviceNumber = payAdviceSummary.PayAdviceNumber;
            result.PeriodStart = payAdviceSummary.PeriodStart;
            result.PeriodEnd = payAdviceSummary.PeriodEnd;
            result.TotalGross = payAdviceSummary.TotalGross;
            result.TotalSuper = payAdviceSummary.TotalSuper;
            result.TotalTax = payAdviceSummary.TotalTax;
            result.TotalNet = payAdviceSummary.TotalNet;
            // DateCreated takes the summary's advice date, while PayAdviceDate below takes the
            // PDF's creation date.
            result.DateCreated = payAdviceSummary.PayAdviceDate;
            result.PayAdviceDate = payAdvicePDFDetail.DateCreated;
            // Overwrites the PDF id copied from the summary a few lines above, so the attachment's
            // own id is what the caller receives.
            result.PayAdvicePDFId = payAdvicePDFDetail.idAttachment;
            result.PeriodId = payAdvicePDFDetail.PeriodId;
            result.PrintId = payAdvicePDFDetail.Instance;
            return result;
        }

    }
}
