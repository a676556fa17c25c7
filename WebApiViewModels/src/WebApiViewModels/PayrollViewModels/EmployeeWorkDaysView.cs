/*
 * Holds hours and days for one EmpCode between StartDate and EndDate. Under [DataContract] only
 * EmpCode, Hours and Days are serialised, so the id and both dates stay out of contract-based
 * output.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
    [DataContract]
    public class EmployeeWorkDaysView
    {
        public virtual int idEmployeeWorkDays { get; set; }
        [DataMember]
        public virtual string EmpCode { get; set; }
        public virtual System.Nullable<System.DateTime> StartDate { get; set; }
        public virtual System.Nullable<System.DateTime> EndDate { get; set; }
        [DataMember]
        public virtual System.Nullable<double> Hours { get; set; }
        [DataMember]
        public virtual System.Nullable<double> Days { get; set; }
    }
}
