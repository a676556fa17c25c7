/*
 * Translates an audit change, given as a table name plus a column name, into an employee property
 * name in PascalCase or camelCase. Per-table dictionaries feed TableFieldMaps, whose lookup is
 * done by TryGetPropertyName. The camelCase and filtering helpers all build on that one method, so
 * a column added to a per-table map reaches every one of them. On the main employee table,
 * user-defined columns matched by a name pattern map to their own name. All maps are static and
 * built once by the type initializer in declaration order, and nothing here changes them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Serialization;

namespace DorriRex.Utils
{
    /// <summary>
    /// Single source of truth for the Valbedor audit -> ProposedEmployees field-name mapping.
    /// A changed column is resolved to its employee PROPERTY name through this class.
    /// </summary>
    public static class AuditFieldMapping
    {
        /// <summary>
        /// Every _iptbl* table the Valbedor audit tracks for an employee.
        /// </summary>
        public static readonly IReadOnlyCollection<string> TrackedTableNames = new HashSet<string>
        {
            "_iptblEmployee",
            "_iptblEmployeeBank",
            "_iptblEmployeeLeave",
            "_iptblEmployeeSuperFunds",
            "_iptblEmployeeSuperContributions",
            "_iptblEmployeeAddsDeds",
            "_iptblEmployeeAdditionalRates",
            "_iptblEmployeeEmail"
        };

        /// <summary>
        /// Wide columns (iptblEmployee) -> ProposedEmployees property name.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeBaseFieldMap = new Dictionary<string, string>
        {
            { "cEmpCode", "EmpCode" },
            { "cSurname", "Surname" },
            { "cFirstName", "FirstName" },
            { "cMiddleName", "MiddleName" },
            { "cPreferredName", "PreferredName" },
            { "iTitleID", "Title" },
            { "iGenderID", "Gender" },
            { "iMaritalStatusID", "MaritalStatus" },
            { "dDateOfBirth", "DateOfBirth" },
            { "dHiredDate", "HiredDate" },
            { "iAboriginalTorresStrait", "AboriginalTorresStrait" },

            // Main address
            { "cAddress1", "Street" },
            { "cAddress2", "SuburbCity" },
            { "iStateID", "State" },
            { "cPostCode", "Postcode" },
            { "iCountryID", "Country" },

            // Postal address
            { "cPostalAdd1", "PostalStreet" },
            { "cPostalAdd2", "PostalSuburbCity" },
            { "iPostalStateID", "PostalState" },
            { "cPostalPostalCode", "PostalPostcode" },
            { "iPostalCountryID", "PostalCountry" },

            // Contact + payroll
            { "cTelephone1", "Telephone1" },
            { "cTelephone2", "Telephone2" },
            { "iDefaultEmail", "DefaultEmail" },
            { "iPayerGroupID", "PayrollCompany" },
            { "iPayFrequencyID", "PayFrequency" },
            { "iLocationID", "Location" },
            { "iPayPointID", "PayPoint" },
            { "iWorkmansCompID", "WorkersCompCode" },
        };

        /// <summary>
        /// Remaining iptblEmployee columns with a natural employee property name.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeDetailFieldMap = new Dictionary<string, string>
        {
            // Identity
            { "cTFN", "TFN" },
            { "cABN", "ABN" },

            // Pay basis / status
            { "iBasisOfPayment", "BasisOfPayment" },
            { "bAusResident", "IsAustralianResident" },
            { "bMedicareReduction", "MedicareClaimsReduction" },
            { "iNumberChildren", "MedicareNumberOfChildren" },
            { "iHecsSfssDebt", "HECS" },
            { "iGenerateAutopay", "GenerateAutopay" },

            // Employment / pay settings
            { "iEmploymentTypeID", "EmploymentType" },
            { "fMinPayLimit", "MinimumPay" },
            { "fMaxPayLimit", "MaximumPay" },
            { "fDateServiceHours", "ServiceHoursToDate" },
            { "fNormalHours", "NormalHours" },
            { "iPayClassID", "PayClass" },

            // Rates
            { "iRateIncreaseCode", "RateIncreaseCode" },
            { "fYearlySalary", "YearlySalary" },
            { "fAutopayAmount", "AutopayAmount" },
            { "fNormalRate", "NormalRate" },
            { "fTimeHalfRate", "TimeAndHalfRate" },
            { "fDoubleRate", "DoubleTimeRate" },
            { "fOtherRate", "OtherRate" },
            { "fAwardRate", "AwardRate" },

            // Cost / work planner
            { "iDefaultCostAccount", "DefaultCostAccount" },
            { "iWorkPlannerID", "WorkPlannerCode" },

            // Termination
            { "dTerminationDate", "TerminationDate" },
            { "iTerminationReasonID", "TerminationReason" },

            // Tax - NZ
            { "bNZStudentLoan", "NZStudentLoan" },
            { "bNZSpecifySLRate", "NZSpecifySLRate" },
            { "fNZStudentLoanTaxRate", "NZStudentLoanTaxRate" },
            { "bNZExcludeFromEMS", "NZExcludeFromEMS" },
            { "bNZWithholdingTax", "NZWithholdingTax" },

            // Tax - AU
            { "cIRDEmployeeName", "IRDEmployeeName" },
            { "dTFNDateSigned", "TFNDateSigned" },
            { "iTFNForSuper", "TFNForSuper" },
            { "cTaxScaleCode", "TaxScaleCode" },
            { "fSpecifyTaxRate", "SpecifyTaxRate" },
            { "bFamilyTaxBenefit", "FamilyTaxBenefit" },
            { "bOtherRebates", "OtherRebates" },
            { "fTotalRebates", "TotalRebates" },
            { "bDailyTaxing", "DailyTaxing" },
            { "dVariationDate", "VariationDate" },
            { "fReportFringeBenefit", "ReportableFringeBenefit" },
            { "fOtherIncome", "OtherIncome" },
            { "fNonCashBenefit", "NonCashBenfit" },

            // Payment / earnings
            { "iPaymentTypeID", "PaymentType" },
            { "iEarningsTypeID", "EarningsType" },
            { "iContractHoursID", "ContractHoursCode" },
            { "iAutopayType", "AutopayType" },
            { "fNZTaxRate", "NZTaxRate" },

            // Tax - NZ further
            { "bNZStudentLoanCIR", "NZStudentLoanCIR" },
            { "fNZStudentLoanCIRTaxRate", "NZStudentLoanCIRTaxRate" },
            { "bNZStudentLoanBOR", "NZStudentLoanBOR" },
            { "fNZStudentLoanBORTaxRate", "NZStudentLoanBORTaxRate" },
            { "iNZStudentLoanBORType", "NZStudentLoanBORType" },

            // STP2
            { "bWorkingHolidayMaker", "IsWorkingHolidayMaker" },
            { "iStp2CountryID", "VisaCountry" },
            { "bIsAnnualisedSalary", "IsAnnualisedSalary" },
            { "dAnnualisedAnniversaryDate", "AnnualisedAnniversaryDate" },
        };

        /// <summary>
        /// Bank-table columns. Like every per-table map, it uses the default string comparer, so
        /// column names must match case-sensitively.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeBankFieldMap = new Dictionary<string, string>
        {
            { "iBankID", "BSBCode" },
            { "cAccNumber", "AccountNumber" },
            { "iEFTID", "EFTCode" },
            { "cAccName", "AccountName" },
            { "fPayAmount", "PayAmount" },
            { "bBalanceOfpay", "BalanceOfPay" },
            { "iOrder", "Order" },
        };

        /// <summary>
        /// Leave-table columns. iCostAccountID becomes CostCode here but CostAccount in the
        /// contribution and additions/deductions maps, so the same column name resolves differently
        /// per table.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeLeaveFieldMap = new Dictionary<string, string>
        {
            { "iLeaveType", "LeaveType" },
            { "iLeaveClassID", "LeaveCode" },
            { "dPostEntDate", "PostEntDate" },
            { "fPostEntHours", "PostEntHours" },
            { "dPostProDate", "PostProDate" },
            { "fPostProHours", "PostProHours" },
            { "dCurrentAccrualDate", "CurrentAccrualDate" },
            { "fCurrentAccrualHours", "CurrentAccrualHours" },
            { "fPreEntHours", "PreEntHours" },
            { "dTakenDate", "TakenDate" },
            { "fTakenHours", "TakenHours" },
            { "bSuspendEnt", "SuspendEnt" },
            { "bFirstEntPeriod", "FirstEntPeriod" },
            { "fPre78EntHours", "Pre78EntHours" },
            { "bGrant", "Grant" },
            { "iNonEntMonths", "NonEntMonths" },
            { "dSuspendFrom", "SuspendFrom" },
            { "dSuspendTo", "SuspendTo" },
            { "bNonEntMet", "NonEntMet" },
            { "iCostAccountID", "CostCode" },
            { "fLeaveShifts", "LeaveShifts" },
        };

        /// <summary>
        /// Super fund columns. In CollectionNames these rows share the employeeSuperConts
        /// collection with the contribution table.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeSuperFundsFieldMap = new Dictionary<string, string>
        {
            { "iFundID", "FundCode" },
            { "dDateJoined", "DateJoined" },
            { "cMembershipNumber", "MembershipNumber" },
            { "cAccountName", "AccountName" },
            { "iCategoryID", "CategoryCode" },
            { "fSuperSalary", "SalaryForSuper" },
            { "dDateTerminated", "DateTerminated" },
        };

        /// <summary>
        /// Contribution columns. The property need not echo the column: fValue becomes
        /// ContributionAmount.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeSuperContributionsFieldMap = new Dictionary<string, string>
        {
            { "iContributionType", "ContributionType" },
            { "iContributionID", "ContributionCode" },
            { "fValue", "ContributionAmount" },
            { "fAllocation", "Allocation" },
            { "iCostAccountID", "CostAccount" },
            { "bPrimaryContribution", "IsPrimaryContribution" },
        };

        /// <summary>
        /// Additions/deductions columns. iCostAccountID gives the same CostAccount name as the
        /// contributions map, and MapAndFilterFieldsChanged then reports that name once.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeAddsDedsFieldMap = new Dictionary<string, string>
        {
            { "iAddDeductID", "AddDedCode" },
            { "bUseRegister", "LoadFromRegister" },
            { "fAmtPerc", "Value" },
            { "fRBal_StdHours", "Standard" },
            { "iCostAccountID", "CostAccount" },
            { "cMembershipNo", "MemberNumber" },
        };

        private static readonly Dictionary<string, string> EmployeeAdditionalRatesFieldMap = new Dictionary<string, string>
        {
            { "iAddRateTypeID", "RateCode" },
            { "fRate", "Rate" },
        };

        /// <summary>
        /// Email columns. Only the name of iEmailType is mapped here; AuditValueResolver decodes
        /// its value to text.
        /// </summary>
        private static readonly Dictionary<string, string> EmployeeEmailFieldMap = new Dictionary<string, string>
        {
            { "cEmail", "EmailAddress" },
            { "iEmailType", "EmailType" },
            { "bEmailPayslips", "UseForPayslips" },
            { "bEmailPaymentSummaries", "UseForPaymentSummaries" },
            { "cZIPPassword", "ZIPPassword" },
        };

        /// <summary>iptblEmployee map = the base columns plus the remaining naturally-named columns.</summary>
        private static readonly Dictionary<string, string> EmployeeFieldMap = BuildEmployeeFieldMap();

        /// <summary>
        /// Keyed by the exact, case-sensitive table name, covering the same eight tables as
        /// TrackedTableNames. It must stay below the per-table maps and EmployeeFieldMap. Static
        /// initializers run in textual order, so if moved above them it would hold null maps and
        /// lookups would throw.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> TableFieldMaps =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal)
            {
                { "_iptblEmployee", EmployeeFieldMap },
                { "_iptblEmployeeBank", EmployeeBankFieldMap },
                { "_iptblEmployeeLeave", EmployeeLeaveFieldMap },
                { "_iptblEmployeeSuperFunds", EmployeeSuperFundsFieldMap },
                { "_iptblEmployeeSuperContributions", EmployeeSuperContributionsFieldMap },
                { "_iptblEmployeeAddsDeds", EmployeeAddsDedsFieldMap },
                { "_iptblEmployeeAdditionalRates", EmployeeAdditionalRatesFieldMap },
                { "_iptblEmployeeEmail", EmployeeEmailFieldMap },
            };

        /// <summary>
        /// Detail tables -> the camelCase ProposedEmployee collection property that holds their rows.
        /// </summary>
        private static readonly Dictionary<string, string> CollectionNames =
            new Dictionary<string, string>(StringComparer.Ordinal)
            {
                { "_iptblEmployeeBank", "employeeBanks" },
                { "_iptblEmployeeLeave", "employeeLeaves" },
                { "_iptblEmployeeSuperFunds", "employeeSuperConts" },
                { "_iptblEmployeeSuperContributions", "employeeSuperConts" },
                { "_iptblEmployeeAddsDeds", "employeeAddDeds" },
                { "_iptblEmployeeAdditionalRates", "employeeAddRates" },
                { "_iptblEmployeeEmail", "employeeEmails" },
            };

        /// <summary>User-Defined-Field columns on iptblEmployee. Any cFieldName matching this pattern is a UDF.</summary>
        private static readonly Regex UdfPattern =
            new Regex("^u[cfidbgl]EE", RegexOptions.Compiled, TimeSpan.FromSeconds(1));

        /// <summary>
        /// Newtonsoft's camel-casing, shared so the detail-name set and TryGetCamelCasePropertyName
        /// produce identical names. It must be declared above DetailCamelCasePropertyNames, whose
        /// initializer uses it.
        /// </summary>
        private static readonly CamelCaseNamingStrategy CamelCaseStrategy = new CamelCaseNamingStrategy();
        /// <summary>
        /// camelCase forms of the detail map's property names, used by IsDetailPropertyName. For
        /// example, TFN becomes tfn and NZStudentLoan becomes nzStudentLoan.
        /// </summary>
        private static readonly HashSet<string> DetailCamelCasePropertyNames = BuildDetailCamelCasePropertyNames();

        /// <summary>Builds the combined iptblEmployee map (base + detail).</summary>
        private static Dictionary<string, string> BuildEmployeeFieldMap()
        {
            // Presized to the combined count. Base columns are copied first, so if a column ever
            // appeared in both maps, the detail entry written second would replace it instead of
            // throwing as Add would.
            var map = new Dictionary<string, string>(
                EmployeeBaseFieldMap.Count + EmployeeDetailFieldMap.Count);
            foreach (var kvp in EmployeeBaseFieldMap) map[kvp.Key] = kvp.Value;
            foreach (var kvp in EmployeeDetailFieldMap) map[kvp.Key] = kvp.Value;
            return map;
        }

        /// <summary>
        /// Resolves the ProposedEmployees property name for a changed column.
        /// Returns false when the table or column is unknown.
        /// </summary>
        public static bool TryGetPropertyName(string tableName, string fieldName, out string propertyName)
        {
            // An out parameter must be assigned on every path, so it is set to null before the
            // early returns.
            propertyName = null;
            // A null or empty table or column gives false rather than an exception.
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(fieldName))
            {
                return false;
            }

            // UDF columns on iptblEmployee resolve to their own column name.
            if (tableName == "_iptblEmployee" && UdfPattern.IsMatch(fieldName))
            {
                // User-defined columns bypass the maps and return the raw column name, e.g.
                // ucEEDept gives ucEEDept. The pattern is case-sensitive and anchored only at the
                // start. This applies only to _iptblEmployee; the same name under another table
                // goes to that table's map and usually misses.
                propertyName = fieldName;
                return true;
            }

            // An unknown table or column returns false and leaves propertyName null, because
            // TryGetValue writes the default on a miss.
            return TableFieldMaps.TryGetValue(tableName, out var fieldMap) && fieldMap.TryGetValue(fieldName, out propertyName);
        }

        /// <summary>
        /// Exposes a single table's column -> ProposedEmployees-property map.
        /// Returns an empty dictionary for unknown tables.
        /// </summary>
        public static Dictionary<string, string> GetFieldMapForTable(string tableName)
        {
            // Empty or null names get a fresh empty dictionary on each call.
            if (string.IsNullOrEmpty(tableName))
            {
                return new Dictionary<string, string>();
            }

            // A known table returns the shared static map itself, not a copy, so edits by a caller
            // change every later lookup. UDF columns are in no map and never appear here.
            return TableFieldMaps.TryGetValue(tableName, out var fieldMap)
                ? fieldMap
                : new Dictionary<string, string>();
        }

        /// <summary>True when the column name matches the User-Defined-Field pattern.</summary>
        public static bool IsUserDefinedField(string fieldName)
        {
            // Checks only the pattern and ignores the table. TryGetPropertyName, by contrast,
            // accepts UDF names only on _iptblEmployee.
            return !string.IsNullOrEmpty(fieldName) && UdfPattern.IsMatch(fieldName);
        }

        /// <summary>True when the column is one of the remaining (non-base) iptblEmployee columns.</summary>
        public static bool IsDetailField(string cFieldName)
        {
            // True only for columns in the detail map. Base columns such as cSurname, UDF columns
            // and columns of the other tables all give false.
            return !string.IsNullOrEmpty(cFieldName) && EmployeeDetailFieldMap.ContainsKey(cFieldName);
        }

        /// <summary>The ProposedEmployee collection property for a detail table, or null for non-detail tables.</summary>
        public static string GetCollectionName(string tableName)
        {
            // A null or empty name returns null without a dictionary lookup.
            if (string.IsNullOrEmpty(tableName))
            {
                return null;
            }

            // _iptblEmployee also gives null, since it has no collection entry. Both super tables
            // give employeeSuperConts.
            return CollectionNames.TryGetValue(tableName, out var collection) ? collection : null;
        }

        private static HashSet<string> BuildDetailCamelCasePropertyNames()
        {
            var names = new HashSet<string>(StringComparer.Ordinal);
            foreach (var propertyName in EmployeeDetailFieldMap.Values)
            {
                // Passing false means no explicitly specified name, so camel-casing is always
                // applied.
                names.Add(CamelCaseStrategy.GetPropertyName(propertyName, false));
            }

            return names;
        }

        /// <summary>
        /// Expects the camelCase form: tfn gives true, TFN gives false, and base names such as
        /// surname give false.
        /// </summary>
        public static bool IsDetailPropertyName(string camelCasePropertyName)
        {
            return !string.IsNullOrEmpty(camelCasePropertyName) && DetailCamelCasePropertyNames.Contains(camelCasePropertyName);
        }

        public static bool TryGetCamelCasePropertyName(string tableName, string fieldName, out string camelCaseName)
        {
            camelCaseName = null;
            if (!TryGetPropertyName(tableName, fieldName, out var pascalPropertyName))
            {
                return false;
            }

            // Camel-cases the resolved name. UDF names already start lower-case and pass through
            // unchanged.
            camelCaseName = CamelCaseStrategy.GetPropertyName(pascalPropertyName, false);
            return true;
        }

        /// <summary>
        /// Turns (table, column) pairs into distinct camelCase property names, kept in first-seen
        /// order.
        /// </summary>
        public static List<string> MapAndFilterFieldsChanged(IEnumerable<KeyValuePair<string, string>> tableAndFieldNames)
        {
            var mappedFieldsChanged = new List<string>();
            // A null input gives an empty list, never null.
            if (tableAndFieldNames == null)
            {
                return mappedFieldsChanged;
            }

            var seenFieldsChanged = new HashSet<string>(StringComparer.Ordinal);
            foreach (var entry in tableAndFieldNames)
            {
                // Pairs with an empty table or column, or ones no map knows, are dropped silently.
                if (string.IsNullOrEmpty(entry.Key)
                    || string.IsNullOrEmpty(entry.Value)
                    || !TryGetCamelCasePropertyName(entry.Key, entry.Value, out var mappedFieldName))
                {
                    continue;
                }

                // Duplicates are removed by mapped name, not by pair. For example, cSurname twice,
                // bank iBankID, then iCostAccountID from the additions/deductions and contribution
                // tables gives [surname, bsbCode, costAccount].
                if (seenFieldsChanged.Add(mappedFieldName))
                {
                    mappedFieldsChanged.Add(mappedFieldName);
                }
            }

            return mappedFieldsChanged;
        }
    }
}
