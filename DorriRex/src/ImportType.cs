/*
 * Names the accepted import kinds as string constants and maps an incoming name onto one of them,
 * with Unknown as the catch-all.
 */
namespace DorriRex
{
    public static class ImportType
    {
        public const string Unknown = "Unknown";
        public const string EmployeeDetails = "Employees";
        public const string EmployeeBanks = "EmployeeBanks";
        public const string EmployeeSuperannuation = "EmployeeSuperannuation";
        public const string EmployeeAdditionsDeductions = "EmployeeAdditionsDeductions";
        public const string EmployeeLeaveDetails = "EmployeeLeaveDetails";
        public const string EmployeeLeaveApplications = "EmployeeLeaveApplications";

        /// <summary>
        /// Returns the matching constant only for an exact, case-sensitive match of one of the six
        /// names. Anything else yields Unknown rather than throwing, including null, empty or a
        /// differently cased "employees". The employee-details type is spelled "Employees", not
        /// "EmployeeDetails".
        /// </summary>
        public static string GetValidImportType(string value)
        {
            switch (value)
            {
                case EmployeeAdditionsDeductions:
                    return EmployeeAdditionsDeductions;
                case EmployeeBanks:
                    return EmployeeBanks;
                case EmployeeDetails:
                    return EmployeeDetails;
                case EmployeeLeaveApplications:
                    return EmployeeLeaveApplications;
                case EmployeeLeaveDetails:
                    return EmployeeLeaveDetails;
                case EmployeeSuperannuation:
                    return EmployeeSuperannuation;
                default:
                    return Unknown;
            }
        }
    }
}
