/*
 * Plain data classes for an employee, that employee's email rows and leave applications, with no
 * behaviour beyond storing values. Every property is virtual, so a runtime subclass can override
 * any of them. Employee holds its emails and leave plans as lists, while EmployeeEmail and
 * LeaveApplication point back only through a plain EmployeeID number, so nothing here keeps the
 * two sides in step.
 */
using System;
using System.Collections.Generic;
using WebApiViewModels.Mystaff;

namespace DorriRex.Entities
{
    public class Employee {
        /// <summary>
        /// Both collections start as empty lists, so code can add to or loop over them on a new
        /// Employee without a null check; assigning the properties later replaces these lists.
        /// </summary>
        public Employee() {
            this.LeavePlanning = new List<LeavePlanning>();
            this.EmployeeEmail = new List<EmployeeEmail>();
        }

        public virtual int idEmployee { get; set; }

        public virtual string EmpCode { get; set; }

        /// <summary>
        /// Nullable ids here and below use null for no value, which is kept apart from 0.
        /// </summary>
        public virtual Nullable<int> TitleID { get; set; }

        public virtual string FirstName { get; set; }

        public virtual string Surname { get; set; }

        public virtual Nullable<int> GenderID { get; set; }

        public virtual Nullable<int> MaritalStatusID { get; set; }

        public virtual Nullable<System.DateTime> DateOfBirth { get; set; }

        public virtual string Address1 { get; set; }

        public virtual string Address2 { get; set; }

        public virtual Nullable<int> StateID { get; set; }

        public virtual string PostCode { get; set; }

        public virtual Nullable<int> CountryID { get; set; }

        /// <summary>
        /// A second address block that mirrors Address1 through CountryID field for field; nothing
        /// here copies one into the other.
        /// </summary>
        public virtual string PostalAdd1 { get; set; }

        public virtual string PostalAdd2 { get; set; }

        public virtual Nullable<int> PostalStateID { get; set; }

        public virtual string PostalPostalCode { get; set; }

        public virtual Nullable<int> PostalCountryID { get; set; }

        public virtual string Telephone1 { get; set; }

        public virtual string Telephone2 { get; set; }

        public virtual Nullable<System.DateTime> HiredDate { get; set; }

        public virtual Nullable<int> AboriginalTorresStrait { get; set; }

        public virtual Nullable<int> JobClassificationID { get; set; }

        public virtual Nullable<int> WorkmansCompID { get; set; }

        /// <summary>
        /// Typed as a nullable int, not as text, so it holds a number rather than an address.
        /// </summary>
        public virtual Nullable<int> DefaultEmail { get; set; }

        public virtual string MiddleName { get; set; }

        public virtual string PreferredName { get; set; }

        public virtual IList<EmployeeEmail> EmployeeEmail { get; set; }

        public virtual IList<LeavePlanning> LeavePlanning { get; set; }
    }

    public class EmployeeEmail {

        public virtual int idEmail { get; set; }

        public virtual int EmployeeID { get; set; }

        public virtual Nullable<int> PublicHolidayPlannerID { get; set; }

        public virtual string Email { get; set; }

        public virtual Nullable<bool> EmailPayslips { get; set; }

        public virtual string ZIPpassword { get; set; }

        public virtual Nullable<int> ChangeAgentID { get; set; }

        public EmployeeEmail() { }
    }

    /// <summary>
    /// LeaveApplication has no collection of its own and refers to its employee only by the
    /// EmployeeID value.
    /// </summary>
    public class LeaveApplication {
        public virtual int idFinaliseLeaveApplication { get; set; }

        public virtual int EmployeeID { get; set; }

        public virtual Nullable<int> PublicHolidayPlannerID { get; set; }

        public virtual Nullable<int> LeaveTypeID { get; set; }

        public virtual Nullable<int> LeaveReasonID { get; set; }

        public virtual Nullable<System.DateTime> StartDate { get; set; }

        public virtual Nullable<System.DateTime> EndDate { get; set; }

        /// <summary>
        /// Override, PayInAdvance and Processed are plain bools that read false until set, whereas
        /// FullyFinalised, OnHold and Deleted below can also be null.
        /// </summary>
        public virtual bool Override { get; set; }

        /// <summary>
        /// Days and hours are kept as separate nullable doubles; neither is derived from the other
        /// or from StartDate and EndDate in this class.
        /// </summary>
        public virtual Nullable<double> LeaveDaysTaken { get; set; }

        public virtual Nullable<double> LeaveHoursTaken { get; set; }

        public virtual bool PayInAdvance { get; set; }

        public virtual Nullable<int> NumberofPeriods { get; set; }

        public virtual bool Processed { get; set; }

        public virtual string Source { get; set; }

        public virtual Nullable<int> UDLeaveClassID { get; set; }

        public virtual Nullable<int> Frequency { get; set; }

        public virtual Nullable<bool> FullyFinalised { get; set; }

        public virtual Nullable<bool> OnHold { get; set; }

        public virtual Nullable<bool> Deleted { get; set; }

        public virtual Nullable<int> APILeavePlanningID { get; set; }

        public virtual string ReferenceNumber { get; set; }

        /// <summary>
        /// Unlike the other ids on this class, APIUserID cannot be null and reads 0 until assigned.
        /// </summary>
        public virtual int APIUserID { get; set; }

        public virtual string APIUserDescription { get; set; }

        public virtual string APIUserTypeName { get; set; }

        public virtual string APIUserGroupCode { get; set; }


        public LeaveApplication()
        {
        }
    }
}
