/*
 * Nested enums pair explicit integer values with System.ComponentModel Description text; every
 * member carries one, and the text repeats the member name except in WeSuperContributionType.
 */
namespace EllaLor.Util {
    using System.ComponentModel;

    public static class Constants {

        /// <summary>
        /// Other is zero, so default(EmailType) is Other.
        /// </summary>
        public enum EmailType {
            [Description("Other")]
            Other = 0,

            [Description("Work")]
            Work = 1,

            [Description("Personal")]
            Personal = 2,
        }

        /// <summary>
        /// Values 0 to 4 are Send members and 5 to 6 are Get members.
        /// </summary>
        public enum WeEssOptions {
            [Description("SendEmployees")]
            SendEmployees = 0,

            [Description("SendLeaveBalances")]
            SendLeaveBalances = 1,

            [Description("SendLookups")]
            SendLookups = 2,

            [Description("SendPayAdvices")]
            SendPayAdvices = 3,

            [Description("SendLeaveReason")]
            SendLeaveReason = 4,

            [Description("GetLeaveApplication")]
            GetLeaveApplication = 5,

            [Description("GetEmployees")]
            GetEmployees = 6,
        }

        /// <summary>
        /// These descriptions add spaces, so "Salary Sacrifice" differs from
        /// SalarySacrifice.ToString().
        /// </summary>
        public enum WeSuperContributionType {
            [Description("Superannuation Guarantee")]
            SuperannuationGuarantee = 0,

            [Description("Additional Employer")]
            AdditionalEmployer = 1,

            [Description("Additional Employee")]
            AdditionalEmployee = 2,

            [Description("Salary Sacrifice")]
            SalarySacrifice = 3,
        }
    }
}
