/*
 * Holds one staged addition or deduction row with its code, amounts and cost account.
 * AddToAddsDeds on the parent sets EmpCode and the StagedEmployee link.
 */
namespace DorriRex.Entities
{
    using System;

    public class StagedEmployeeAddsDeds
    {
        public virtual int idStagedEmployeeAddsDeds { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual int ChangeType { get; set; }
        public virtual string AddDedCode { get; set; }
        public virtual bool LoadFromRegister { get; set; }
        /// <summary>
        /// Value and Standard are Nullable&lt;decimal&gt;, so null (not supplied) stays distinct
        /// from 0.
        /// </summary>
        public virtual Nullable<decimal> Value { get; set; }
        public virtual Nullable<decimal> Standard { get; set; }
        public virtual string CostAccount { get; set; }
        public virtual string MemberNumber { get; set; }
        public virtual StagedEmployee StagedEmployee { get; set; }
    }
}
