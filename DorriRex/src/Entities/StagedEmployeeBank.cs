/*
 * Holds one staged bank account row for an employee. AddToBanks on the parent fills EmpCode and
 * the StagedEmployee link.
 */
namespace DorriRex.Entities
{
    using System;

    public class StagedEmployeeBank
    {
        public virtual int idStagedEmployeeBank { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string BSBCode { get; set; }
        public virtual string AccNumber { get; set; }
        public virtual string EFTCode { get; set; }
        public virtual string AccName { get; set; }
        public virtual Nullable<decimal> PayAmount { get; set; }
        public virtual string BalanceofPay { get; set; }
        /// <summary>
        /// Order is nullable. Sorting rows by it with the default comparer puts null before any
        /// number, giving an order such as null, 1, 2.
        /// </summary>
        public virtual Nullable<int> Order { get; set; }
        public virtual string BankName { get; set; }
        public virtual string BankBranchName { get; set; }
        public virtual string BankState { get; set; }
        public virtual StagedEmployee StagedEmployee { get; set; }
    }
}
