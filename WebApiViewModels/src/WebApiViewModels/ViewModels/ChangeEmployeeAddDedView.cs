/*
 * One AddDed line of an employee change, keyed by ChangeEmployeeId and EmpCode, with its code,
 * value, standard, cost account and member number.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeAddDedView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string AddDedCode { get; set; }
        /// <summary>
        /// Decimal, so amounts keep exact decimal fractions; null when unset, which is distinct
        /// from 0.
        /// </summary>
        public virtual Nullable<decimal> Value { get; set; }
        public virtual Nullable<int> Standard { get; set; }
        public virtual string CostAccount { get; set; }
        public virtual string MemberNumber { get; set; }
        /// <summary>
        /// Nullable bool, so true, false and unset are three separate states.
        /// </summary>
        public virtual Nullable<bool> LoadFromRegister { get; set; }
    }
}
