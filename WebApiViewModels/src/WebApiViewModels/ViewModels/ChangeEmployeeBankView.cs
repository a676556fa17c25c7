/*
 * One bank account line of an employee change: account details, a pay amount or BalanceOfPay flag,
 * an order and the bank's name, branch and state.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeBankView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string BSBCode { get; set; }
        public virtual string AccountNumber { get; set; }
        public virtual string EFTCode { get; set; }
        public virtual string AccountName { get; set; }
        /// <summary>
        /// PayAmount and BalanceOfPay are independent fields; this class does not make them
        /// exclusive.
        /// </summary>
        public virtual Nullable<decimal> PayAmount { get; set; }
        public virtual Nullable<bool> BalanceOfPay { get; set; }
        /// <summary>
        /// Order is a plain nullable int; nothing here keeps it unique across a change's bank
        /// lines.
        /// </summary>
        public virtual Nullable<int> Order { get; set; }
        public virtual string BankName { get; set; }
        public virtual string BankBranchName { get; set; }
        public virtual string BankState { get; set; }
    }
}
