/*
 * One allowance in an employee change, sharing the ChangeEmployeeId of the WeChangeEmployeeView
 * whose set holds it, with the change type, key, amount and flags.
 */
using System;

namespace WebApiViewModels.FenteVikViewModels
{
    public class WeChangeEmployeeAllowanceView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string AllowanceKey { get; set; }
        public virtual Nullable<float> Amount { get; set; }
        public virtual bool Active { get; set; }
        /// <summary>
        /// Nullable, unlike Active and PayAlways, which are false when not set.
        /// </summary>
        public virtual Nullable<bool> OverrideDefault { get; set; }
        public virtual bool PayAlways { get; set; }
    }
}
