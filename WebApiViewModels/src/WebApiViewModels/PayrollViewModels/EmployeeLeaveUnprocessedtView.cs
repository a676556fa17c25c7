/*
 * Pairs an employee's EmpCode and numeric LeaveTypeId with a nullable UnprocessedHours total; only
 * EmpCode carries [DataMember], and the class has no [DataContract].
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeLeaveUnprocessedtView
    {
        public virtual int idEmployeeLeave { get; set; }
        [DataMember]
        public virtual string EmpCode { get; set; }
        public virtual int LeaveTypeId { get; set; }
        public virtual Nullable<double> UnprocessedHours { get; set; }
    }
}
