/*
 * One super fund entry in an employee change: fund, membership number, two contribution types, the
 * contribution amount, two flags and a join date.
 */
using System;

namespace WebApiViewModels.FenteVikViewModels
{
    public class WeChangeEmployeeSuperView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string SuperFund { get; set; }
        public virtual string MembershipNo { get; set; }
        public virtual string ContributionType { get; set; }
        public virtual string ContributionTypeAdditional { get; set; }
        public virtual Nullable<float> Contribution { get; set; }
        /// <summary>
        /// PercentFlag and IncludeAsRESC are plain bools, false when not set.
        /// </summary>
        public virtual bool PercentFlag { get; set; }
        public virtual bool IncludeAsRESC { get; set; }
        /// <summary>
        /// Nullable here, while WeEmployeeSuperView.JoinDate is a plain DateTime.
        /// </summary>
        public virtual Nullable<DateTime> JoinDate { get; set; }
    }
}
