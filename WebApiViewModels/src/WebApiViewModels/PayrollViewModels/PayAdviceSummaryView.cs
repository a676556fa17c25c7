/*
 * Summarises one pay advice for an EmpCode: period and advice dates, nullable totals for this pay
 * and for the year to date, a nullable PostType, and an integer PayAdvicePDFId.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace WebApiViewModels.PayrollViewModels
{
    public class PayAdviceSummaryView
    {
        /// <summary>
        /// [IgnoreDataMember] leaves the id out of data-contract output.
        /// </summary>
        [IgnoreDataMember]
        public virtual int idPayAdviceSummary { get; set; }
        public virtual int PayAdvicePDFId { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual int PayAdviceNumber { get; set; }
        public virtual DateTime PeriodStart { get; set; }
        public virtual DateTime PeriodEnd { get; set; }
        public virtual DateTime PayAdviceDate { get; set; }
        public virtual Nullable<double> TotalGross { get; set; }
        public virtual Nullable<double> TotalSuper { get; set; }
        public virtual Nullable<double> TotalTax { get; set; }
        public virtual Nullable<double> TotalNet { get; set; }
        public virtual Nullable<double> YearToDateGross { get; set; }
        public virtual Nullable<double> YearToDateNet { get; set; }
        /// <summary>
        /// An int whose values are not defined here; null means no type was given.
        /// </summary>
        public virtual Nullable<int> PostType { get; set; }
        public virtual DateTime DateCreated { get; set; }
    }
}
