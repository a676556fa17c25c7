/*
 * Stages one superannuation fund line for an employee: the fund, membership number, contribution
 * and its type details, join date and a rejection message, linked to its parent staged employee.
 */
using System;

namespace EvlaVo.Entities
{
    public class WeStagedEmployeeSuper
    {
        public virtual int Id { get; set; }
        public virtual Nullable<long> APIChangeEmployeeId { get; set; }
        public virtual string APIChangeType { get; set; }
        public virtual Nullable<long> SuperFundId { get; set; }
        public virtual string MembershipNo { get; set; }
        public virtual Nullable<float> Contribution { get; set; }
        public virtual bool PercentFlag { get; set; }
        public virtual string APIRejectedReasonMessage { get; set; }
        public virtual Nullable<int> ContributionType { get; set; }
        public virtual bool IncludeAsRESC { get; set; }
        public virtual Nullable<DateTime> JoinDate { get; set; }
        public virtual string ContributionTypeAdditional { get; set; }
        /// <summary>
        /// Set together with APIChangeEmployeeId by WeStagedEmployee.AddToSupers.
        /// </summary>
        public virtual WeStagedEmployee StagedEmployee { get; set; }
    }
}
