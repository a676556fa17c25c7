/*
 * One bank account in an employee change, with its ChangeEmployeeId and change type and the fields
 * of WeEmployeeBankView except Id and EmployeeNo, plus an AccountSuffix.
 */
using System;

namespace WebApiViewModels.FenteVikViewModels
{
    public class WeChangeEmployeeBankView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string Bank { get; set; }
        public virtual string BSB { get; set; }
        public virtual string AccountNo { get; set; }
        public virtual string AccountSuffix { get; set; }
        public virtual string AccountName { get; set; }
        public virtual string PayMethod { get; set; }
        public virtual Nullable<float> Amount { get; set; }
        public virtual Nullable<bool> Default { get; set; }
        /// <summary>
        /// Nullable, so an unset sequence is null rather than zero.
        /// </summary>
        public virtual Nullable<int> Sequence { get; set; }
    }
}
