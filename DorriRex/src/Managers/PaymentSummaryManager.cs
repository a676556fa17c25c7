/*
 * Reads payment summary data through SQL text held in ResourceHelper and spreads the work across
 * two sessions. _session supplies the payroll link token and, for the data view, the summary rows.
 * _commonSession runs the PDF queries and the id lookup, receiving the token as pDbToken. Each
 * method fetches its own token through Helper.GetPayrollLinkToken. The stored SQL pages the PDF
 * list, while the data view is paged in memory.
 */
using DorriRex.Entities;
using DorriRex.Utils;
using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using WebUtils.Utils;

namespace DorriRex.Managers
{
    public class PaymentSummaryManager
    {
        private readonly ISession _session;
        /// <summary>
        /// This is a second session, and every query that takes pDbToken runs on it.
        /// </summary>
        private readonly ISession _commonSession;
        private string payrollLinkToken = "";

        public PaymentSummaryManager(ISession session, ISession commonSession)
        {
            _session = session;
            _commonSession = commonSession;

            // Reads the token row from _rtblSystem. Single throws when no row or more than one row
            // matches, so construction fails in either case.
            var SQLQuery = _session.CreateSQLQuery(@"SELECT cValue FROM _rtblSystem WHERE cIdentity = 'payroll Link Token'")
               .AddScalar("cValue", NHibernateUtil.String);

            payrollLinkToken = SQLQuery.List<string>().Single();

        }

        public PaymentSummaryPDFView GetPaymentSummaryPDFSingleView(string empCode, int financialYear)
        {
            // This local token shadows the field and is read fresh for each call.
            var payrollLinkToken = Helper.GetPayrollLinkToken(_session);

            var spApiSpPaymentSummaryView = ResourceHelper.SpAPISinglePaymentSummaryPDFView;

            // Returns the first row for the employee and financial year, or null when the query
            // returns none.
            return _commonSession.CreateSQLQuery(spApiSpPaymentSummaryView)
                                         .AddEntity(typeof(PaymentSummaryPDFView))
                                         .SetParameter("pEmpCode", empCode)
                                         .SetParameter("pFinancialYear", financialYear)
                                         .SetParameter("pDbToken", payrollLinkToken)
                                         .List<PaymentSummaryPDFView>()
                                         .FirstOrDefault();
        }

        public PagedObject<PaymentSummaryPDFView> GetPaymentSummaryPdfView(int financialYear, int page = 1, int pageSize = 10)
        {
            var payrollLinkToken = Helper.GetPayrollLinkToken(_session);

            // The total comes from a separate helper query, so the paged object can report every
            // matching record while the query below returns only the requested page.
            int count = Helper.GetTotalRecPaymentSummaryPdfView(_commonSession, financialYear, payrollLinkToken);

            var spApiSpPaymentSummaryView = ResourceHelper.SpAPIPaymentSummaryPDFView;

            var results = _commonSession.CreateSQLQuery(spApiSpPaymentSummaryView)
                                            .AddEntity(typeof(PaymentSummaryPDFView))
                                            .SetParameter("pFinancialYear", financialYear)
                                            .SetParameter("pDbToken", payrollLinkToken)
                                            .SetParameter("pPage", page)
                                            .SetParameter("pPageSize", pageSize)
                                            .List<PaymentSummaryPDFView>();

            return PagedListMapper.NHibernateListToPagedObject(results, page, pageSize, count);
        }

        /// <summary>
        /// The ids query on _commonSession decides which employee and year pairs count, and in what
        /// order. The full data set for the year range is then loaded from _session and matched to
        /// those ids in memory.
        /// </summary>
        public PagedObject<PaymentSummaryDataView> GetPaymentSummaryDataView(int financialYearFrom, int financialYearTo, string empCode = null, int page = 1, int pageSize = 10)
        {
            var payrollLinkToken = Helper.GetPayrollLinkToken(_session);
            var spApiSpPaymentSummaryDataIdsView = ResourceHelper.SpAPIPaymentSummaryDataPDFIdsView;

            var paymentSummaryIds = _commonSession.CreateSQLQuery(spApiSpPaymentSummaryDataIdsView)
                                                .AddEntity(typeof(PaymentSummaryIdsView))
                                                .SetParameter("pFinancialYearFrom", financialYearFrom)
                                                .SetParameter("pFinancialYearTo", financialYearTo)
                                                .SetParameter("pDbToken", payrollLinkToken)
                                                .SetParameter("pEmpCode", empCode)
                                                .List<PaymentSummaryIdsView>();

            List<PaymentSummaryDataView> psPageList = new List<PaymentSummaryDataView>();
            int totalRecords = 0;

            if (paymentSummaryIds.Any())
            {
                var spApiSpPaymentSummaryDataView = ResourceHelper.SpAPIAllPaymentSummaryDataView;

                var psDataList = _session.CreateSQLQuery(spApiSpPaymentSummaryDataView)
                                                 .AddEntity(typeof(PaymentSummaryDataView))
                                                 .SetParameter("pFinancialYearFrom", financialYearFrom)
                                                 .SetParameter("pFinancialYearTo", financialYearTo)
                                                 .SetParameter("pEmpCode", empCode)
                                                 .List<PaymentSummaryDataView>();

                // These are zero-based, inclusive bounds of the page. For page 2 and pageSize 10,
                // startIndex is 10 and endIndex is 19, so the 11th to 20th matched ids are kept.
                var startIndex = (page - 1) * pageSize;
                var endIndex = startIndex + pageSize - 1;

                foreach (var sumId in paymentSummaryIds)
                {
                    // Rows are matched on EmpCode and FinancialYear. Ids without a data row are
                    // skipped and not counted, and only the first matching row is added.
                    var matching = psDataList.Where(p => p.EmpCode == sumId.EmpCode && p.FinancialYear == sumId.FinancialYear);

                    if (matching.Any())
                    {
                        if(totalRecords >= startIndex && totalRecords <= endIndex)
                        {
                            psPageList.Add(matching.First());
                        }

                        // totalRecords counts every matched id, including those outside the page,
                        // and becomes the total passed to the paged object. With no ids the result
                        // is an empty page with a total of 0.
                        totalRecords++;
                    }
                }
            }

            return PagedListMapper.NHibernateListToPagedObject(psPageList, page, pageSize, totalRecords);
        }
    }
}
