/*
 * One super fund membership of an employee: fund, membership number, contribution type and amount,
 * and join and out dates.
 */
using System;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmployeeSuperView
    {
        public virtual int Id { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string SuperFund { get; set; }
        public virtual string MembershipNo { get; set; }
        public virtual string ContributionType { get; set; }
        public virtual Nullable<float> Contribution { get; set; }
        public virtual DateTime JoinDate { get; set; }
        /// <summary>
        /// A plain DateTime, like JoinDate, so a new instance reads DateTime.MinValue until set.
        /// </summary>
        public virtual DateTime OutDate { get; set; }
    }
}
