/*
 * Holds two staging records: a leave application and a leave balance adjustment. The application
 * carries its request window, hours, approval, rejection and implementation details; the
 * adjustment is tied to a staged employee. WeStagedEmployee has no list or AddTo method for leave
 * adjustments, so WeStagedEmp and APIChangeEmployeeId are set directly. Here the change id is an
 * int? rather than the long? used by the other child records.
 */
using System;

namespace EvlaVo.Entities
{
    public class WeStagedLeaveApplication
    {
        public virtual Nullable<int> Id { get; set; }
        public virtual Nullable<int> EmployeeId { get; set; }
        public virtual Nullable<int> ApiLeaveApplicationId { get; set; }
        public virtual Nullable<long> LeaveTypeId { get; set; }  
        public virtual Nullable<DateTime> PickedUpDate { get; set; }
        public virtual Nullable<DateTime> RequestFrom { get; set; }
        public virtual Nullable<DateTime> RequestTo { get; set; }
        public virtual Nullable<DateTime> ApproveDate { get; set; }
        /// <summary>
        /// Not nullable, so an application whose hours were never set holds 0.
        /// </summary>
        public virtual float Hours { get; set; }
        public virtual Nullable<DateTime> PaymentPPE { get; set; }
        public virtual string LeaveStatus { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual Nullable<int> ManagerId { get; set; }
        public virtual string RejectedReasonMessage { get; set; }
        public virtual Nullable<DateTime> RejectedDate { get; set; }
        public virtual Nullable<DateTime> ImplementDate { get; set; }
    }

    public class WeStagedEmployeeLeave
    {
        public virtual int Id { get; set; }
        public virtual Nullable<int> APIChangeEmployeeId { get; set; }
        public virtual string APIChangeType { get; set; }
        public virtual Nullable<long> LeaveTypeId { get; set; }
        public virtual Nullable<long> CalculationType { get; set; }
        public virtual Nullable<DateTime> FromDate { get; set; }
        public virtual float Adjustment { get; set; }
        public virtual string Notes { get; set; }
        public virtual WeStagedEmployee WeStagedEmp { get; set; }
    }
}
