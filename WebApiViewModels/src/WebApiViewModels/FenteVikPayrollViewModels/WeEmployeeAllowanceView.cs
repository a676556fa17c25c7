/*
 * One allowance of an employee, found by employee number and allowance key, with its department,
 * amount and flags; each nullable member is null when unset.
 */
using System;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmployeeAllowanceView
    {
        public virtual int Id { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string AllowanceKey { get; set; }
        public virtual string Department { get; set; }
        /// <summary>
        /// A float keeps about seven significant digits, so 123456.78 is held as 123456.78125.
        /// </summary>
        public virtual Nullable<float> Amount { get; set; }
        public virtual Nullable<bool> OverrideDefault { get; set; }
        public virtual Nullable<long> Active { get; set; }
    }
}
