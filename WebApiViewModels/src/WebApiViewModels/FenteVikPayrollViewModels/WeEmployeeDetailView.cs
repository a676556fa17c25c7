/*
 * The fields held for one employee: names, personal and employment details, home and postal
 * addresses, contacts, pay rate, tax settings and termination, plus lists of the employee's
 * allowances, bank accounts, leave balances and super funds. The four lists are auto-properties
 * with no initializer, so each is null until a caller assigns it, and code that walks them must
 * check first. Value-type members such as Birthday or NonAustralianResident cannot be null, while
 * the Nullable<bool> tax flags add a third state, null, for no answer stored.
 */
using System;
using System.Collections.Generic;

namespace WebApiViewModels.FenteVikPayrollViewModels
{
    public class WeEmployeeDetailView
    {
        public virtual int Id { get; set; }
        public virtual string EmployeeNo { get; set; }
        public virtual string Title { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string SecondName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string KnownAs { get; set; }
        public virtual string Gender { get; set; }
        public virtual string MaritalStatus { get; set; }
        /// <summary>
        /// A plain DateTime: a new instance holds DateTime.MinValue until set, and the same holds
        /// for EmploymentDate, TFNDeclarationDate and TerminateDate.
        /// </summary>
        public virtual DateTime Birthday { get; set; }
        public virtual DateTime EmploymentDate { get; set; }
        public virtual string EmploymentCategory { get; set; }
        public virtual string JobTitle { get; set; }
        public virtual string Location { get; set; }
        public virtual string PayPeriod { get; set; }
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
        public virtual string Telephone2 { get; set; }
        public virtual string DefaultEmail { get; set; }
        /// <summary>
        /// A string here, while WeChangeEmployeeView holds the same name as Nullable&lt;bool&gt;.
        /// </summary>
        public virtual string DefaultEmailUsedForPayslips { get; set; }
        public virtual string DefaultPayRateKey { get; set; }
        public virtual Nullable<double> DefaultPayRateAmount { get; set; }
        public virtual string TaxFileNo { get; set; }
        public virtual string TaxKey { get; set; }
        public virtual DateTime TFNDeclarationDate { get; set; }
        public virtual bool NonAustralianResident { get; set; }
        public virtual bool CanProvideTFNToSuperFund { get; set; }
        public virtual Nullable<bool> ClaimsFamilyTaxBenefit { get; set; }
        public virtual Nullable<bool> IncludesHELPDebt { get; set; }
        public virtual Nullable<bool> IncludesSFSSDebt { get; set; }
        public virtual Nullable<bool> IncludesTaxFreeThreshold { get; set; }
        public virtual int FlatRateThreshold { get; set; }
        /// <summary>
        /// Cannot be null, so an employee with no termination still carries a DateTime value,
        /// unlike the Nullable&lt;DateTime&gt; TerminateDate of WeChangeEmployeeView.
        /// </summary>
        public virtual DateTime TerminateDate { get; set; }
        public virtual string TerminateReason { get; set; }
        public virtual List<WeEmployeeAllowanceView> WeEmployeeAllowance { get; set; }
        public virtual List<WeEmployeeBankView> WeEmployeeBank { get; set; }
        public virtual List<WeEmployeeLeaveView> WeEmployeeLeave { get; set; }
        public virtual List<WeEmployeeSuperView> WeEmployeeSuper { get; set; }
    }
}
