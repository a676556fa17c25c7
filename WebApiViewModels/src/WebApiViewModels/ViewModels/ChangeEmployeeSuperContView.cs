/*
 * One SuperCont line of an employee change: the fund's identity, address and bank details,
 * membership, and the contribution code, type, amount and allocation, keyed by ChangeEmployeeId
 * and EmpCode.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeSuperContView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string ChangeType { get; set; }
        /// <summary>
        /// Fund details are all plain strings, so FundABN, USI, FundBSB and FundPostcode keep any
        /// leading zeros.
        /// </summary>
        public virtual string FundCode { get; set; }
        public virtual string FundName { get; set; }
        public virtual string FundABN { get; set; }
        public virtual string USI { get; set; }
        public virtual string FundAddress1 { get; set; }
        public virtual string FundAddress2 { get; set; }
        public virtual string FundSuburb { get; set; }
        public virtual string FundState { get; set; }
        public virtual string FundPostcode { get; set; }
        public virtual string FundPhone { get; set; }
        public virtual string FundBSB { get; set; }
        public virtual string FundAccountNumber { get; set; }
        public virtual string AccountName { get; set; }
        public virtual string ESA { get; set; }
        /// <summary>
        /// SMSF and DefaultFund are Nullable&lt;bool&gt;; null, true and false are distinct.
        /// </summary>
        public virtual Nullable<bool> SMSF { get; set; }
        public virtual Nullable<bool> DefaultFund { get; set; }
        public virtual string MembershipNumber { get; set; }
        public virtual Nullable<DateTime> DateJoined { get; set; }
        public virtual string ContributionCode { get; set; }
        public virtual string ContributionType { get; set; }
        /// <summary>
        /// ContributionAmount and Allocation are both decimal amounts; this class does not say
        /// which applies for a given ContributionType.
        /// </summary>
        public virtual Nullable<decimal> ContributionAmount { get; set; }
        public virtual Nullable<decimal> Allocation { get; set; }
        public virtual Nullable<decimal> SalaryForSuper { get; set; }
        public virtual string CategoryCode { get; set; }
        public virtual string CostAccount { get; set; }
        /// <summary>
        /// Nullable, and nothing here limits a change to one primary contribution.
        /// </summary>
        public virtual Nullable<bool> IsPrimaryContribution { get; set; }
    }
}
