/*
 * Holds one staged super row for an employee, with data only and no logic. It covers fund identity
 * and address, membership and category, contribution type, code, value and allocation, and an int
 * ChangeType. AddToSuper on the parent fills EmpCode and the StagedEmployee link.
 */
namespace DorriRex.Entities
{
    using System;

    public class StagedEmployeeSuper
    {
        public virtual int idStagedEmployeeSuper { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string FundCode { get; set; }
        public virtual Nullable<System.DateTime> DateJoined { get; set; }
        public virtual string MembershipNumber { get; set; }
        public virtual string AccountName { get; set; }
        public virtual string CategoryCode { get; set; }
        public virtual Nullable<decimal> SuperSalary { get; set; }
        public virtual string ContributionType { get; set; }
        public virtual string ContributionCode { get; set; }
        /// <summary>
        /// Value, Allocation and SuperSalary are Nullable&lt;decimal&gt;, so a row can leave any of
        /// them unset rather than 0.
        /// </summary>
        public virtual Nullable<decimal> Value { get; set; }
        public virtual Nullable<decimal> Allocation { get; set; }
        public virtual string CostAccount { get; set; }
        public virtual int ChangeType { get; set; }
        /// <summary>
        /// PrimaryContribution, ApplySGL and ApplySGLSalaryAndWages are strings, while DefaultFund
        /// and SMSF are Nullable&lt;bool&gt;. Yes/no values are therefore read differently
        /// depending on the field.
        /// </summary>
        public virtual string PrimaryContribution { get; set; }
        public virtual string ApplySGL { get; set; }
        public virtual string ApplySGLSalaryAndWages { get; set; }
        public virtual Nullable<bool> DefaultFund { get; set; }
        public virtual string FundABN { get; set; }
        public virtual string FundName { get; set; }
        public virtual string USI { get; set; }
        public virtual Nullable<bool> SMSF { get; set; }
        public virtual string ESA { get; set; }
        public virtual string FundBSB { get; set; }
        public virtual string FundAccountNumber { get; set; }
        public virtual string FundAddress1 { get; set; }
        public virtual string FundAddress2 { get; set; }
        public virtual string FundSuburb { get; set; }
        public virtual string FundState { get; set; }
        public virtual string FundPostcode { get; set; }
        public virtual string FundTelephone { get; set; }
        public virtual StagedEmployee StagedEmployee { get; set; }
    }
}
