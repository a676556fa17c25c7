/*
 * Carries one pay advice PDF with its period, pay advice date and totals, where [Required] marks
 * what validation demands.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel.DataAnnotations;

namespace WebApiViewModels.PayrollViewModels
{
    public class PayAdvicePDFView
    {
        public virtual int idPayAdvicePDF { get; set; }
        [Required]
        public virtual string EmpCode { get; set; }
        [Required]
        public virtual int AdviceNumber { get; set; }
        [Required]
        public virtual DateTime PeriodStart { get; set; }
        [Required]
        public virtual DateTime PeriodEnd { get; set; }
        [Required]
        public virtual int PeriodID { get; set; }
        public virtual DateTime DateCreated { get; set; }
        /// <summary>
        /// Required on a byte array rejects only null; an empty array passes.
        /// </summary>
        [Required]
        public virtual byte[] PDFContents { get; set; }
        /// <summary>
        /// On the nullable date and totals, Required rejects null but accepts any value, including
        /// 0, so a zero total is valid.
        /// </summary>
        [Required]
        public virtual DateTime? PayAdviceDate { get; set; }
        [Required]
        public virtual Nullable<double> TotalGross { get; set; }
        [Required]
        public virtual Nullable<double> TotalSuper { get; set; }
        [Required]
        public virtual Nullable<double> TotalTax { get; set; }
        [Required]
        public virtual Nullable<double> TotalNet { get; set; }
    }
}
