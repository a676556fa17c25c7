/*
 * One rate line of an employee change: a RateCode and its Rate, keyed like the other change lines.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeAddRateView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string RateCode { get; set; }
        /// <summary>
        /// A double, unlike the decimal amounts in the sibling views; converting it to decimal
        /// needs an explicit cast.
        /// </summary>
        public virtual Nullable<double> Rate { get; set; }
    }
}
