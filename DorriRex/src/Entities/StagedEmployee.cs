/*
 * Gathers a staged employee record together with its rate, addition/deduction, bank, leave and
 * super rows. The class holds data plus five helper methods that attach child rows. The
 * constructor creates the five child lists. Each AddTo method wires a child to this parent by
 * setting its StagedEmployee back-reference, copying the parent's current EmpCode onto it and
 * appending it to the matching list. Parent and children each carry an int ChangeType that nothing
 * here sets, so callers assign it per row.
 */
namespace DorriRex.Entities
{
    using System;
    using System.Collections.Generic;

    public class StagedEmployee
    {
        /// <summary>
        /// Starting each list as an empty List means AddTo calls on a freshly built instance never
        /// meet a null list. The public setters can still replace a list later, and setting one to
        /// null makes its AddTo method throw NullReferenceException.
        /// </summary>
        public StagedEmployee()
        {
            StagedEmployeeAddsDeds = new List<StagedEmployeeAddsDeds>();
            StagedEmployeeAddRates = new List<StagedEmployeeAddRates>();
            StagedEmployeeBank = new List<StagedEmployeeBank>();
            StagedEmployeeLeave = new List<StagedEmployeeLeave>();
            StagedEmployeeSuper = new List<StagedEmployeeSuper>();
        }

        /// <summary>
        /// Sets the back-reference and EmpCode before appending, so a row added this way matches
        /// its parent. Rows added straight through StagedEmployeeAddRates.Add skip both steps. A
        /// null argument throws NullReferenceException on the first assignment, before the list
        /// changes.
        /// </summary>
        public virtual void AddToAddRates(StagedEmployeeAddRates add)
        {
            add.StagedEmployee = this;
            // EmpCode is copied as it is at call time, not linked. If EmpCode is "E1" when the row
            // is added and is later set to "E2", the row keeps "E1", so set EmpCode before adding
            // children.
            add.EmpCode = EmpCode;
            StagedEmployeeAddRates.Add(add);
        }

        /// <summary>
        /// Takes the same steps as AddToAddRates, for an addition/deduction row. With the List from
        /// the constructor, adding one object twice stores it twice and sets the same values again.
        /// </summary>
        public virtual void AddToAddsDeds(StagedEmployeeAddsDeds add)
        {
            add.StagedEmployee = this;
            add.EmpCode = EmpCode;
            StagedEmployeeAddsDeds.Add(add);
        }

        /// <summary>
        /// Takes the same steps for a bank row. Rows are appended in call order, which is
        /// independent of each row's own Order property.
        /// </summary>
        public virtual void AddToBanks(StagedEmployeeBank add)
        {
            add.StagedEmployee = this;
            add.EmpCode = EmpCode;
            StagedEmployeeBank.Add(add);
        }

        /// <summary>
        /// Takes the same steps for a leave row. The row's ChangeType is left as given, so it may
        /// differ from the parent's.
        /// </summary>
        public virtual void AddToLeave(StagedEmployeeLeave add)
        {
            add.StagedEmployee = this;
            add.EmpCode = EmpCode;
            StagedEmployeeLeave.Add(add);
        }

        /// <summary>
        /// Takes the same steps for a super row. Calling this before EmpCode is assigned copies
        /// null onto the row.
        /// </summary>
        public virtual void AddToSuper(StagedEmployeeSuper add)
        {
            add.StagedEmployee = this;
            add.EmpCode = EmpCode;
            StagedEmployeeSuper.Add(add);
        }

        public virtual int idStagedEmployee { get; set; }
        /// <summary>
        /// ChangeType is a plain int that defaults to 0, and this class fixes no meaning for its
        /// values.
        /// </summary>
        public virtual int ChangeType { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string Title { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string Surname { get; set; }
        public virtual string Gender { get; set; }
        public virtual string MaritalStatus { get; set; }
        public virtual Nullable<System.DateTime> DateOfBirth { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        public virtual string State { get; set; }
        public virtual string PostCode { get; set; }
        public virtual string Country { get; set; }
        public virtual string PostalAdd1 { get; set; }
        public virtual string PostalAdd2 { get; set; }
        public virtual string PostalState { get; set; }
        public virtual string PostalPostalCode { get; set; }
        public virtual string PostalCountry { get; set; }
        public virtual string Telephone1 { get; set; }
        public virtual string Telephone2 { get; set; }
        public virtual Nullable<System.DateTime> HiredDate { get; set; }
        /// <summary>
        /// Tax and flag fields such as TFN, AusResident and HECS are free strings, so no format or
        /// allowed values are checked here.
        /// </summary>
        public virtual string TFN { get; set; }
        public virtual string ABN { get; set; }
        public virtual string BasisOfPayment { get; set; }
        public virtual string AusResident { get; set; }
        public virtual string MedicareReduction { get; set; }
        /// <summary>
        /// NumberChildren, ContractHours and the rate and limit amounts are Nullable, so null (not
        /// supplied) differs from 0.
        /// </summary>
        public virtual Nullable<int> NumberChildren { get; set; }
        public virtual string HECS { get; set; }
        public virtual string SFSS { get; set; }
        public virtual string Location { get; set; }
        public virtual string PayPoint { get; set; }
        public virtual string PaymentFrequency { get; set; }
        public virtual string PayMethod { get; set; }
        public virtual string GenerateAutopay { get; set; }
        public virtual string EmploymentType { get; set; }
        public virtual Nullable<int> ContractHours { get; set; }
        /// <summary>
        /// Money amounts here are Nullable&lt;decimal&gt;. A lifted comparison such as NormalRate
        /// &gt; MaxPayLimit is false when either side is null.
        /// </summary>
        public virtual Nullable<decimal> MinPayLimit { get; set; }
        public virtual Nullable<decimal> MaxPayLimit { get; set; }
        public virtual Nullable<decimal> DateServiceHours { get; set; }
        public virtual string PayrollCompany { get; set; }
        public virtual Nullable<decimal> NormalHours { get; set; }
        public virtual string PayClass { get; set; }
        public virtual string RateIncreaseCode { get; set; }
        public virtual Nullable<decimal> YearlySalary { get; set; }
        public virtual Nullable<decimal> AutoPayAmount { get; set; }
        public virtual Nullable<decimal> NormalRate { get; set; }
        public virtual Nullable<decimal> TimeHalfRate { get; set; }
        public virtual Nullable<decimal> DoubleRate { get; set; }
        public virtual Nullable<decimal> OtherRate { get; set; }
        public virtual Nullable<decimal> AwardRate { get; set; }
        public virtual string DefaultEmail { get; set; }
        public virtual string AboriginalTorresStrait { get; set; }
        public virtual string DefaultCostAccount { get; set; }
        public virtual string JobClassification { get; set; }
        public virtual string WorkmansComp { get; set; }
        public virtual string WorkPlanner { get; set; }
        public virtual Nullable<System.DateTime> TerminationDate { get; set; }
        public virtual string TerminationReason { get; set; }
        public virtual Nullable<int> Source { get; set; }
        public virtual Nullable<System.DateTime> CreateTimeStamp { get; set; }
        public virtual Nullable<System.DateTime> ImplementTimeStamp { get; set; }
        public virtual Nullable<System.DateTime> SuppressDate { get; set; }
        public virtual Nullable<System.DateTime> ImplementDate { get; set; }
        public virtual string NZStudentLoan { get; set; }
        public virtual string NZSpecifySLRate { get; set; }
        public virtual Nullable<decimal> NZStudentLoanTaxRate { get; set; }
        public virtual string NZExcludeFromEMS { get; set; }
        public virtual string NZWithholdingTax { get; set; }
        public virtual string IRDEmployeeName { get; set; }
        /// <summary>
        /// UserDefinedValuesXML is stored as an ordinary string, and nothing here parses or
        /// validates it.
        /// </summary>
        public virtual string UserDefinedValuesXML { get; set; }
        public virtual Nullable<System.DateTime> TFNDateSigned { get; set; }
        public virtual string TFNForSuper { get; set; }
        public virtual string TaxScaleCode { get; set; }
        public virtual Nullable<decimal> SpecifyTaxRate { get; set; }
        public virtual string FamilyTaxBenefit { get; set; }
        public virtual string OtherRebates { get; set; }
        public virtual Nullable<decimal> TotalRebates { get; set; }
        public virtual string DailyTaxing { get; set; }
        public virtual Nullable<System.DateTime> VariationDate { get; set; }
        public virtual Nullable<decimal> ReportFringeBenefit { get; set; }
        public virtual Nullable<decimal> OtherIncome { get; set; }
        public virtual Nullable<decimal> NonCashBenefit { get; set; }
        public virtual string PaymentType { get; set; }
        public virtual string EarningsType { get; set; }
        public virtual string ContractHoursCode { get; set; }
        public virtual Nullable<System.DateTime> EffectiveDate { get; set; }
        public virtual string AutopayType { get; set; }
        public virtual string ChangeReason { get; set; }
        public virtual string WorkPattern { get; set; }
        public virtual Nullable<int> WorkPatternCycleStartDay { get; set; }
        public virtual Nullable<System.DateTime> WorkPatternEffectiveFrom { get; set; }
        public virtual string AwardCode { get; set; }
        public virtual string AwardClassification { get; set; }
        public virtual string AwardCategory { get; set; }
        public virtual string AwardConditionGroup { get; set; }
        public virtual Nullable<decimal> AwardUseThisRate { get; set; }
        public virtual Nullable<decimal> EmpAwardNormalHours { get; set; }
        public virtual Nullable<decimal> EmpAwardYearlySalary { get; set; }
        public virtual Nullable<int> APIUserId { get; set; }
        public virtual string APIUserDescription { get; set; }
        public virtual string APIUserTypeName { get; set; }
        /// <summary>
        /// APIChangedByValbedor is a plain bool, so it reads false on any new instance until set.
        /// The Nullable&lt;bool&gt; fields below start as null instead.
        /// </summary>
        public virtual bool APIChangedByValbedor { get; set; }
        public virtual Nullable<System.DateTime> APIRejectedTimeStamp { get; set; }
        public virtual string APIErrorMessage { get; set; }
        public virtual Nullable<int> APIChangeEmployeeID { get; set; }
        public virtual string MiddleName { get; set; }
        public virtual string PreferredName { get; set; }
        public virtual string PersonalEmail { get; set; }
        public virtual string BasisOfEmployment { get; set; }
        public virtual string TFNPreviousSurname { get; set; }
        public virtual string ReportingTo { get; set; }
        public virtual Nullable<bool> TFNTaxFree { get; set; }
        public virtual Nullable<bool> TFNTaxOffset { get; set; }
        public virtual Nullable<bool> TFNPensioner { get; set; }
        public virtual Nullable<bool> TFNEmployeeDeclaration { get; set; }
        public virtual Nullable<bool> ABNPayeeDeclaration { get; set; }
        public virtual string ReferenceNumber { get; set; }
        public virtual Nullable<bool> ATOConsent { get; set; }
        public virtual string Comment { get; set; }
        public virtual Nullable<bool> OnBoarding { get; set; }
        public virtual Nullable<bool> WorkHoliday { get; set; }
        public virtual string Stp2IncomeType { get; set; }
        public virtual string Stp2Country { get; set; }
        public virtual Nullable<bool> IsAnnualisedSalary { get; set; }
        public virtual Nullable<System.DateTime> AnnualisedAnniversaryDate { get; set; }
        /// <summary>
        /// The five collections are typed as IList, so these setters can swap the constructor's
        /// List for any IList implementation. The AddTo methods use whatever list is present at
        /// call time.
        /// </summary>
        public virtual IList<StagedEmployeeAddRates> StagedEmployeeAddRates { get; set; }
        public virtual IList<StagedEmployeeAddsDeds> StagedEmployeeAddsDeds { get; set; }
        public virtual IList<StagedEmployeeBank> StagedEmployeeBank { get; set; }
        public virtual IList<StagedEmployeeLeave> StagedEmployeeLeave { get; set; }
        public virtual IList<StagedEmployeeSuper> StagedEmployeeSuper { get; set; }
    }
}
