/*
 * Flat row for one component line of an employee in the period ending PeriodEndDate. It joins
 * employee, organisation and cost account text with numeric hours, days, units, rate, amount and
 * loading figures. [ExcludeFromCodeCoverage] keeps it out of coverage reports.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics.CodeAnalysis;

namespace WebApiViewModels.PayrollViewModels
{
    [ExcludeFromCodeCoverage]
    public class EmployeeTransactionSummaryView
    {
        public virtual int idEmployeeTransactionSummary { get; set; }
        public virtual DateTime PeriodEndDate { get; set; }
        public virtual string PayFrequency { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string Surname { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string PayrollCompany { get; set; }
        public virtual string Location { get; set; }
        public virtual string JobClassification { get; set; }
        public virtual string PayPoint { get; set; }
        public virtual string EmploymentType { get; set; }
        public virtual string DefaultCostAccountCode { get; set; }
        public virtual string DefaultCostAccountDescription { get; set; }
        /// <summary>
        /// The numbers are single-precision float with about seven significant digits, so an amount
        /// of 123456.78 is stored as 123456.78125; none of them is a decimal type.
        /// </summary>
        public virtual float ContractHoursPerPeriod { get; set; }
        public virtual float ContractHoursPerDay { get; set; }
        public virtual string CompomentCode { get; set; }
        public virtual string CompomentDescription { get; set; }
        public virtual string CostAccountCode { get; set; }
        public virtual string CostAccountDescription { get; set; }
        public virtual float Hours { get; set; }
        public virtual float Days { get; set; }
        public virtual float Unit { get; set; }
        public virtual float Rate { get; set; }
        public virtual float Amount { get; set; }
        public virtual float LoadingRate { get; set; }
        public virtual float LoadingPercent { get; set; }
        public virtual float LoadingAmount { get; set; }
        public virtual string LeaveReason { get; set; }
        /// <summary>
        /// The leave dates are non-nullable, so a row without leave holds DateTime.MinValue unless
        /// the producer sets them.
        /// </summary>
        public virtual DateTime LeaveStartDate { get; set; }
        public virtual DateTime LeaveEndDate { get; set; }


    }
}
