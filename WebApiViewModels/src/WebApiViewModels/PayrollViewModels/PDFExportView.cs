/*
 * Describes one exported pay advice file for an employee. It links EmpCode, EmpId and ZalsaZoId
 * with the period, pay dates, gross pay, file name and type, and holds the file's bytes in
 * PDFContents.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
    public class PDFExportView
    {
        public virtual int idZalsaZoPDFExport { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual int EmpId { get; set; }
        public virtual int AdviceNumber { get; set; }
        public virtual DateTime PeriodStart { get; set; }
        public virtual DateTime PeriodEnd { get; set; }
        public virtual DateTime PayAdviceDate { get; set; }
        public virtual int PeriodID { get; set; }
        /// <summary>
        /// GrossPay is a non-nullable double, so an unset value reads as 0 rather than as missing.
        /// </summary>
        public virtual double GrossPay { get; set; }
        public virtual string FileType { get; set; }
        public virtual string FileName { get; set; }
        public virtual DateTime PayDate { get; set; }
        public virtual string ZalsaZoId { get; set; }
        public virtual DateTime DateCreated { get; set; }
        public virtual byte[] PDFContents { get; set; }
    }
}
