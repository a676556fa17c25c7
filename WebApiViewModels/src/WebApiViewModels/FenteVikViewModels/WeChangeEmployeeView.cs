/*
 * A change record for an employee: its id, change type and status, an error message, and the
 * employee's fields, with sets of allowance, bank and super changes. Compared with
 * WeEmployeeDetailView, dates such as Birthday, EmploymentDate and TerminateDate are nullable
 * here, so an unset date is null rather than DateTime.MinValue. The three HashSet members have no
 * initializer and stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace WebApiViewModels.FenteVikViewModels
{
    public class WeChangeEmployeeView
    {
        /// <summary>
        /// Nullable here; WeChangeEmployeeStatusUpdateView holds the same name as a plain int.
        /// </summary>
        public virtual Nullable<int> ChangeEmployeeId { get; set; }
        public virtual string ChangeType { get; set; }
        public virtual string ChangeStatus { get; set; }
        public virtual string ErrorMessage { get; set; }
        /// <summary>
        /// A plain bool, false unless set.
        /// </summary>
        public virtual bool ImmediateImmediately { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string Title { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string SecondName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Gender { get; set; }
        public virtual string MaritalStatus { get; set; }
        public virtual Nullable<DateTime> Birthday { get; set; }
        public virtual Nullable<DateTime> EmploymentDate { get; set; }
        public virtual string EmploymentCategory { get; set; }
        public virtual string JobTitle { get; set; }
        public virtual string Location { get; set; }
        public virtual string DefaultDepartment { get; set; }
        public virtual string GLCode { get; set; }
        public virtual string PayPeriod { get; set; }
        public virtual string AwardKey { get; set; }
        public virtual Nullable<DateTime> AwardDate { get; set; }
        public virtual Nullable<bool> Salaried { get; set; }
        /// <summary>
        /// Plain bool and float: a new instance has IsStandardPays false and StandardPayHours 0
        /// until set.
        /// </summary>
        public virtual bool IsStandardPays { get; set; }
        public virtual float StandardPayHours { get; set; }
        public virtual Nullable<DateTime> NormalDayHours { get; set; }
        public virtual bool NormalDayHoursUseAward { get; set; }
        public virtual string DefaultPayRateKey { get; set; }
        public virtual string HomeAddress { get; set; }
        public virtual string HomeCity { get; set; }
        public virtual string HomeState { get; set; }
        public virtual string HomePostcode { get; set; }
        public virtual string HomeCountry { get; set; }
        public virtual string PostalAddress { get; set; }
        public virtual string PostalCity { get; set; }
        public virtual string PostalState { get; set; }
        public virtual string PostalPostcode { get; set; }
        public virtual string PostalCountry { get; set; }
        public virtual string Telephone1 { get; set; }
        public virtual string Telephone1Description { get; set; }
        public virtual string Telephone2 { get; set; }
        public virtual string Telephone2Description { get; set; }
        public virtual string DefaultEmail { get; set; }
        /// <summary>
        /// Nullable&lt;bool&gt; here, while WeEmployeeDetailView holds this name as a string.
        /// </summary>
        public virtual Nullable<bool> DefaultEmailUsedForPayslips { get; set; }
        public virtual string TaxFileNo { get; set; }
        public virtual string TaxKey { get; set; }
        /// <summary>
        /// Four tax keys beyond TaxKey, each a string that is null when not set.
        /// </summary>
        public virtual string SecondaryTaxKey { get; set; }
        public virtual string TertiaryTaxKey { get; set; }
        public virtual string ForthTaxKey { get; set; }
        public virtual string FifthTaxKey { get; set; }
        /// <summary>
        /// A double, 0 when not set.
        /// </summary>
        public virtual double TaxAdjustment { get; set; }
        public virtual Nullable<bool> NonAustralianResident { get; set; }
        public virtual bool CanProvideTFNToSuperFund { get; set; }
        public virtual string SecurityPassNo { get; set; }
        public virtual string TimeCardNo { get; set; }
        public virtual string UserPassword { get; set; }
        public virtual string Notes { get; set; }
        /// <summary>
        /// A reference to a byte array; assigning it shares the array rather than copying it, and
        /// it is null when not set.
        /// </summary>
        public virtual byte[] Photo { get; set; }
        public virtual Nullable<DateTime> TerminateDate { get; set; }
        public virtual string TerminateReason { get; set; }
        /// <summary>
        /// The element classes do not override Equals or GetHashCode, so a HashSet compares them by
        /// reference: two separate objects with identical values are both kept.
        /// </summary>
        public virtual HashSet<WeChangeEmployeeAllowanceView> WeChangeEmployeeAllowanceView { get; set; }
        public virtual HashSet<WeChangeEmployeeBankView> WeChangeEmployeeBankView { get; set; }
        public virtual HashSet<WeChangeEmployeeSuperView> WeChangeEmployeeSuperView { get; set; }
    }
}
