/*
 * Carries one employee change request: the change's type, status and effective date, the
 * employee's personal, address, contact and payroll settings, user fields, and six lists of child
 * change lines (detail, AddDed, AddRate, bank, leave and SuperCont). Each child view carries its
 * own ChangeEmployeeId, and all but the detail view also carry EmpCode, so a line can be handled
 * apart from its parent.
 */
using System;
using System.Collections.Generic;

namespace WebApiViewModels.ViewModels
{
    public class ChangeEmployeeView
    {
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string ChangeStatus { get; set; }
        public virtual Nullable<DateTime> EffectiveDate { get; set; }
        /// <summary>
        /// A plain bool, not nullable, so an unset value reads as false.
        /// </summary>
        public virtual bool ImmediateImmediately { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string Surname { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string MiddleName { get; set; }
        public virtual string PreferredName { get; set; }
        public virtual string Title { get; set; }
        public virtual string Gender { get; set; }
        public virtual string MaritalStatus { get; set; }
        public virtual Nullable<DateTime> DateOfBirth { get; set; }
        public virtual Nullable<DateTime> HiredDate { get; set; }
        public virtual string AboriginalTorresStrait { get; set; }
        public virtual string Street { get; set; }
        public virtual string SuburbCity { get; set; }
        public virtual string State { get; set; }
        public virtual string Postcode { get; set; }
        public virtual string Country { get; set; }
        /// <summary>
        /// The Postal fields are a second address alongside Street to Country; nothing here copies
        /// one into the other.
        /// </summary>
        public virtual string PostalStreet { get; set; }
        public virtual string PostalSuburbCity { get; set; }
        public virtual string PostalState { get; set; }
        public virtual string PostalPostcode { get; set; }
        public virtual string PostalCountry { get; set; }
        public virtual string Telephone1 { get; set; }
        public virtual string Telephone2 { get; set; }
        public virtual string DefaultEmail { get; set; }
        public virtual Nullable<bool> DefaultEmailUsedForPayslips { get; set; }
        public virtual string PayrollCompany { get; set; }
        public virtual string PayFrequency { get; set; }
        public virtual string Location { get; set; }
        public virtual string PayPoint { get; set; }
        public virtual string WorkersCompCode { get; set; }
        public virtual string JobClassification { get; set; }
        public virtual string PaymentMethod { get; set; }
        /// <summary>
        /// UserDefinedFields is a single string; how several fields are packed into it is not
        /// defined here.
        /// </summary>
        public virtual string UserDefinedFields { get; set; }
        public virtual Nullable<bool> OnBoarding { get; set; }
        public virtual string Comment { get; set; }
        /// <summary>
        /// UserId, UserName and UserType are three separate values; nothing here checks that they
        /// match.
        /// </summary>
        public virtual Nullable<int> UserId { get; set; }
        public virtual string UserName { get; set; }
        public virtual string UserType { get; set; }
        /// <summary>
        /// Each list property shares its element type's name, which C# allows; inside this class
        /// the bare name resolves to the property or the type by context. Unset lists are null, not
        /// empty, so enumerate them only after a null check.
        /// </summary>
        public virtual IList<ChangeEmployeeDetailView> ChangeEmployeeDetailView { get; set; }
        public virtual IList<ChangeEmployeeAddDedView> ChangeEmployeeAddDedView { get; set; }
        public virtual IList<ChangeEmployeeAddRateView> ChangeEmployeeAddRateView { get; set; }
        public virtual IList<ChangeEmployeeBankView> ChangeEmployeeBankView { get; set; }
        public virtual IList<ChangeEmployeeLeaveView> ChangeEmployeeLeaveView { get; set; }
        public virtual IList<ChangeEmployeeSuperContView> ChangeEmployeeSuperContView { get; set; }
    }
}
