/*
 * Stages one allowance change for an employee: the allowance key, active and always-pay flags, an
 * amount and an override flag, linked back to its parent staged employee.
 */
using System;

namespace EvlaVo.Entities
{
    public class WeStagedEmployeeAllowance
    {
        public virtual int Id { get; set; }
        public virtual Nullable<long> APIChangeEmployeeId { get; set; }
        public virtual string APIChangeType { get; set; }
        public virtual string AllowanceKey { get; set; }
        public virtual Nullable<long> Active { get; set; }
        public virtual Nullable<long> PayAlways { get; set; }
        public virtual Nullable<float> Amount { get; set; }
        public virtual Nullable<int> OverrideDefault { get; set; }
        public virtual WeStagedEmployee StagedEmployee { get; set; }
    }
}
