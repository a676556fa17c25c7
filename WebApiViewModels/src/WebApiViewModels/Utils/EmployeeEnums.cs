using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace WebApiViewModels.Utils
{
    /// <summary>
    /// The names the Web API uses for employee values, with the payroll's own code in a
    /// [Description] where the two differ. Changes travel as the member names (ToString()).
    /// </summary>
    public static class EmployeeEnums
    {
        public enum EChangeStatus
        {
            New, Received, Ready, Staged, Processing, Processed, ProcessingError, Implemented, Completed,
            CompleteExceptions, Success, Active, Added, Approved, Rejected, Invalid, Error, Errored, Failed,
            APIfailed, Skipped, Suppressed, Unprocessed, NewEmployee, SendPaySlip,
            // One-letter statuses the Web API also sends and reads.
            S, V, E,
        }

        /// <summary>
        /// A staged employee's ChangeType is stored as a number: Add, Update and Remove keep the
        /// numbers of DorriRex's Constants.ChangeType, and NewStarter takes the next one, which a
        /// new starter's change (not Add, Update or Remove) is stored under.
        /// </summary>
        public enum EChangeType
        {
            Add, Update, Remove, NewStarter, New, Terminate,
        }

        public enum ESignalRRequestType
        {
            AddEditDetailOrBasicMultiplePayments, AddEditMultiplePaymentsForEmployees,
            AddEditMultiplePaymentsWithReplaceForEmployees, ExportDataToTransImportTablesAsync, ExportStagedTables,
            GetAddDeds, GetCompanyDefaultSuper, GetEmployee, GetEmployeeCodeChanges, GetEmployeeDetails,
            GetEmployeeLeaveBalances, GetEmployeeLeaveBalancesChangedSince, GetEmployeeLeaveBalancesChangedSinceForAllEmployees,
            GetEmployeeLeaveForecasts, GetEmployeeRdoBalanceByCode, GetEmployeeRdoBalances, GetEmployeeStatus,
            GetEmployeeTermSummaryChangedSinceDateAsync, GetEmployeeTransactionSummary, GetEmployeeUnpaidLeaveBalances,
            GetEmployees, GetEmployeesChangedSince, GetEmployeesDeletedSince, GetEmployeesDetailedView,
            GetEmployeesDetailedViewChangedSince, GetEmployeesLeaveBalances, GetEmployeesMasterView, GetEmployeesShortView,
            GetEmployeesShortViewChangedSince, GetLastChangesAudited, GetLeaveApplicationByRefNumAsync, GetLeaveClasses,
            GetLeaveForecastsList, GetLiveLeaveReasons, GetMifDataToTransImportTable, GetNZStudentLoans, GetPayAdvice,
            GetPayAdviceChangedSinceDate, GetPayAdvicePDF, GetPayAdvicePayFrequency, GetPayAdvicePdfByEmpCodeChangedSince,
            GetPayClass, GetPayRateHistory, GetPaymentSummaryData, GetPaymentSummaryPDFList, GetPaymentSummaryPDFSingle,
            GetPayrollDatabaseCountry, GetRdoTypes, GetSuperFund, GetTaxScales, GetUpdatedSinceDateEmployeeRosters,
            GetWorkDaysForClassAtCO, PostChangedEmployees, RefreshEmploymentDetailAnnSalarySources, WeGetEmployeeDetail,
        }

        /// <summary>
        /// The Web API's leave type names by the payroll's leave type id (the same ids as LeaveTypeDE
        /// and WebApiViewModels.Enums.LeaveApplicationType). UDL is another name for user defined
        /// leave.
        /// </summary>
        public enum ELeaveType
        {
            SickLeave = 0,
            AnnualLeave = 1,
            LongServiceLeave = 2,
            OtherLeave = 3,
            PublicHoliday = 4,
            ExtraLeave = 5,
            UserDefinedLeave = 6,
            UDL = UserDefinedLeave,
            AccumulatedTime = 7,
            Payout = 8,
        }

        public enum EAutopayType { NormalHours, WorkPattern }

        public enum EGenerateAutoPay { Generate, Ignore, SuspendedOrTerminated }

        public enum ETfnForSuper { Provided, NotProvided, Exempt }

        public enum EAboriginalTorresStrait { }

        public enum EBasisOfPayment { }

        public enum EEarningsType { }

        public enum EPaymentMethod { }

        public enum EPaymentType { }

        /// <summary>
        /// The same members as EWeContributionType, so a change passes from one to the other by name.
        /// </summary>
        public enum ESuperContributionType
        {
            SuperannuationGuarantee, AdditionalEmployer, AdditionalEmployee, SalarySacrifice,
        }

        /// <summary>
        /// FenteVik stores the contribution type as this number.
        /// </summary>
        public enum EWeContributionType
        {
            SuperannuationGuarantee = 0, AdditionalEmployer = 1, AdditionalEmployee = 2, SalarySacrifice = 3,
        }

        /// <summary>
        /// The Web API's and the SQL Server payroll's gender words, with the code FenteVik keeps in
        /// Employee.Gender (its LookupGender code).
        /// </summary>
        public enum EWeGender
        {
            [Description("M")] Male,
            [Description("F")] Female,
        }

        /// <summary>
        /// FenteVik's employment category numbers (Employee.EmploymentCategory).
        /// </summary>
        public enum EWeEmploymentCategory { FullTime = 0, PartTime = 1, Casual = 2 }

        /// <summary>
        /// FenteVik's pay method numbers of a bank account; changes send only "Bank".
        /// </summary>
        public enum EWePayMethod { Bank }

        public enum EWeMaritalStatus { }

        /// <summary>
        /// Where a FenteVik staged employee came from (its SourceID). Api is the same number as
        /// EConnectSource.Valbedor, the SourceID a change staged from the Web API gets.
        /// </summary>
        public enum EWeSourceID { Api, FenteVik }

        /// <summary>
        /// The payroll's leave type id for a leave type.
        /// </summary>
        public static int LeaveTypeId(ELeaveType leaveType)
        {
            return (int)leaveType;
        }

        /// <summary>
        /// The payroll's leave type id for a leave type name of ELeaveType (any case), or
        /// Unknown (-1) for no or another name, so that the caller takes the type from the leave
        /// reason.
        /// </summary>
        public static int LeaveTypeId(string leaveType)
        {
            if (Enum.TryParse(leaveType, true, out ELeaveType eLeaveType) && Enum.IsDefined(typeof(ELeaveType), eLeaveType))
            {
                return LeaveTypeId(eLeaveType);
            }
            return (int)WebApiViewModels.Enums.LeaveApplicationType.Unknown;
        }

        /// <summary>
        /// The payroll's code for a value the Web API names by a member of T (any case): the
        /// member's [Description], else its name. A value that names no member is returned as
        /// given.
        /// </summary>
        public static string ToValbedor<T>(string value) where T : struct
        {
            string name = Enum.GetNames(typeof(T)).FirstOrDefault(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                return value;
            }
            DescriptionAttribute description = typeof(T).GetField(name).GetCustomAttribute<DescriptionAttribute>();
            return description == null ? name : description.Description;
        }

        /// <summary>
        /// FenteVik's employment category number for a category name (any case), or null for a
        /// name it does not know.
        /// </summary>
        public static Nullable<long> EWeEmploymentCategoryId(string employmentCategory)
        {
            if (Enum.TryParse(employmentCategory, true, out EWeEmploymentCategory category) && Enum.IsDefined(typeof(EWeEmploymentCategory), category))
            {
                return (long)category;
            }
            return null;
        }

        /// <summary>
        /// FenteVik's pay method number for a pay method name (any case), or null for a name it
        /// does not know.
        /// </summary>
        public static Nullable<int> EWePayMethodId(string payMethod)
        {
            if (Enum.TryParse(payMethod, true, out EWePayMethod method) && Enum.IsDefined(typeof(EWePayMethod), method))
            {
                return (int)method;
            }
            return null;
        }

        /// <summary>
        /// FenteVik's Active flag of a bank account or allowance: 1 for true, 0 for false.
        /// </summary>
        public static Nullable<long> EWeBankActive(bool active)
        {
            return active ? 1 : 0;
        }

        /// <summary>
        /// FenteVik's PayAlways flag of an allowance: 1 for true, 0 for false.
        /// </summary>
        public static Nullable<long> EWeallowancePayAlwasy(bool payAlways)
        {
            return payAlways ? 1 : 0;
        }
    }

    /// <summary>
    /// ToValbedor as an extension of the value: changed.Gender.ToValbedor&lt;EWeGender&gt;().
    /// </summary>
    public static class EmployeeEnumExtensions
    {
        public static string ToValbedor<T>(this string value) where T : struct
        {
            return EmployeeEnums.ToValbedor<T>(value);
        }
    }
}
