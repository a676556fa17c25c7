/*
 * Asks for a leave validation by ReferenceNumber, with an optional EndDate.
 */
using System;

namespace WebApiViewModels.ViewModels
{
    public class EmployeeLeaveValidationRequestApiView
    {
        public virtual string ReferenceNumber { get; set; }
        public virtual Nullable<DateTime> EndDate { get; set; }
    }
}
