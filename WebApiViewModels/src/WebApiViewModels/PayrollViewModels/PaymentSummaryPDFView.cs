/*
 * Holds one generated payment summary PDF as a raw byte array, alongside the employee code, period
 * end, creation time, type and file name stored with it.
 */
using System;

namespace WebApiViewModels.PayrollViewModels
{
    public class PaymentSummaryPDFView
    {
        public virtual int idPaymentSummaryPDF { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual DateTime PeriodEnd { get; set; }
        public virtual DateTime DateCreated { get; set; }
        public virtual string PDFType { get; set; }
        public virtual string PDFName { get; set; }
        public virtual byte[] PDFContents { get; set; }
    }

}
