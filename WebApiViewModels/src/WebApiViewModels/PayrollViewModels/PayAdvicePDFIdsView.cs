/*
 * Lightweight key set for a pay advice PDF: employee, advice number, period and creation time,
 * with no file contents.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
    public class PayAdvicePDFIdsView
    {
        public virtual int idAttachment { get; set; }
        public virtual int EmployeeId { get; set; }
        public virtual int PayAdviceNumber { get; set; }
        public virtual int PeriodId { get; set; }
        public virtual DateTime DateCreated { get; set; }
        


    }
}
