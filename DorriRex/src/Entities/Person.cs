/*
 * Holds one person's record as settable properties with no logic: identity, contact and emergency
 * details, medical dates, employment dates and payroll links. Optional values use Nullable types,
 * so null means not recorded. idPerson and EmployeeID are plain ints that read 0 until assigned.
 * All members are virtual, letting a generated subclass override them.
 */
namespace DorriRex.Entities
{
    using System;
    
    public class Person
    {
        public virtual int idPerson { get; set; }
        public virtual int EmployeeID { get; set; }
        public virtual string Code { get; set; }
        public virtual Nullable<int> EmploymentTypeLID { get; set; }
        public virtual string Surname { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string Initials { get; set; }
        public virtual Nullable<int> TitleLID { get; set; }
        public virtual Nullable<System.DateTime> DateOfBirth { get; set; }
        public virtual Nullable<int> GenderLID { get; set; }
        public virtual Nullable<int> AddressPhysicalID { get; set; }
        public virtual Nullable<int> AddressPostalID { get; set; }
        public virtual string HomeTelephone { get; set; }
        public virtual string MobilePhone { get; set; }
        public virtual string EMailAddress { get; set; }
        public virtual Nullable<int> MaritalStatusLID { get; set; }
        /// <summary>
        /// HireDate, TerminationDate and the other dates are Nullable&lt;DateTime&gt;. A lifted
        /// comparison such as HireDate &gt; TerminationDate is false when either side is null.
        /// </summary>
        public virtual Nullable<System.DateTime> HireDate { get; set; }
        public virtual Nullable<System.DateTime> TerminationDate { get; set; }
        public virtual Nullable<int> ImageID { get; set; }
        /// <summary>
        /// SalaryPackage and the other Nullable&lt;bool&gt; flags have three states, so code
        /// testing them must choose how to treat null. For example, (SalaryPackage == true) skips
        /// null, while (SalaryPackage != false) admits it.
        /// </summary>
        public virtual Nullable<bool> SalaryPackage { get; set; }
        public virtual string PreferredName { get; set; }
        public virtual string DoctorName { get; set; }
        public virtual string DocPhone { get; set; }
        public virtual Nullable<System.DateTime> LastMedical { get; set; }
        public virtual Nullable<System.DateTime> NextMedical { get; set; }
        public virtual string NOK1 { get; set; }
        public virtual string NOK1Phone { get; set; }
        public virtual string EmrgContact1Name { get; set; }
        public virtual string EmrgContact1Phone { get; set; }
        public virtual string EmrgContact2Name { get; set; }
        public virtual string EmrgContact2Phone { get; set; }
        public virtual Nullable<int> PaymentFrequencyID { get; set; }
        public virtual Nullable<bool> CalcOnBase { get; set; }
        /// <summary>
        /// BaseSalary and TotalPackage are strings, not numbers, so any calculation must parse them
        /// first. An empty or non-numeric value makes decimal.Parse throw.
        /// </summary>
        public virtual string BaseSalary { get; set; }
        public virtual string TotalPackage { get; set; }
        public virtual Nullable<int> SalPackChangeFlag { get; set; }
        public virtual Nullable<bool> IsPayrollEmployee { get; set; }
        public virtual Nullable<int> WorkStatusLID { get; set; }
        /// <summary>
        /// PayrollDatabaseID is nullable here but a plain int on LeaveConfig and
        /// PayrollLeaveReasons. Comparing them with == gives false while this one is null; for
        /// example, null == 5 is false.
        /// </summary>
        public virtual Nullable<int> PayrollDatabaseID { get; set; }
        public virtual Nullable<int> PayrollCompanyID { get; set; }
        public virtual string EmployeeCode { get; set; }
        public virtual string EmrgContact1Mobile { get; set; }
        public virtual string EmrgContact2Mobile { get; set; }
        public virtual string HRTerminationReason { get; set; }
        public virtual Nullable<System.DateTime> LastDayOfDuty { get; set; }
        public virtual string NOK1Mobile { get; set; }
        public virtual string NOK1EmailAddress { get; set; }
        public virtual string DocPracticeName { get; set; }
        public virtual string MedicalNotes { get; set; }
        public virtual string PayrollTerminationReason { get; set; }
        public virtual Nullable<System.DateTime> SalaryEffectiveDate { get; set; }
        public virtual string SalaryReason { get; set; }
        public virtual Nullable<bool> IncludeMobileInStaffDirectory { get; set; }
        public virtual string OfficeTelephone { get; set; }
        public virtual Nullable<bool> ESPTimeSheet { get; set; }
        public virtual Nullable<bool> ESPWorkGroup { get; set; }
    }
}
