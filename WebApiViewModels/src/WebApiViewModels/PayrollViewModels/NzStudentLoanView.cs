/*
 * Holds one employee's NZ tax rate and student loan settings: two nullable flags, CIR and BOR,
 * each with its own nullable rate, plus a BOR type string.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace WebApiViewModels.PayrollViewModels
{
    public class NzStudentLoanView
    {
        /// <summary>
        /// [IgnoreDataMember] keeps the id out of data-contract serialised output.
        /// </summary>
        [IgnoreDataMember]
        public virtual int idNzStudentLoan { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual Nullable<double> NZTaxRate { get; set; }
        public virtual Nullable<bool> NZStudentLoanCIR { get; set; }
        public virtual Nullable<bool> NZStudentLoanBOR { get; set; }
        public virtual Nullable<double> NZStudentLoanBORTaxRate { get; set; }
        public virtual Nullable<double> NZStudentLoanCIRTaxRate { get; set; }
        public virtual string NZStudentLoanBORType { get; set; }
        

    }
}
