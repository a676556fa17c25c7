/*
 * Holds the enums used for record filters, country, email kind and leave status, plus one generic
 * helper that turns member names back into values.
 */
using System.ComponentModel.DataAnnotations;

namespace DorriRex.Utils
{
    public static class Enums
    {
        #region "Enums"

        /// <summary>
        /// Goes through Enum.Parse, which matches names case-sensitively and also accepts numeric
        /// text. So "Pending" and "0" both give LeaveAppStatus.Pending, while "pending" or a null
        /// value throws.
        /// </summary>
        public static T ParseEnum<T>(string value)
        {
            return (T)System.Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Values are explicit, so the number behind each filter stays fixed when members are
        /// reordered.
        /// </summary>
        public enum GetStagedEmployeeFilters
        {
            All = 0,
            ById = 1,
            Errored = 2,
            Changed = 3,
            FromId = 4,
            Implemented = 5,
            Outstanding = 6,
            Processed = 7,
            Rejected = 8,
            Suppressed = 9
        }

        public enum GetLeaveApplicationFilters
        {
            All = 0,
            ById = 1,
            Outstanding = 2
        }

        public enum GetLeavePlanningFilters
        {
            All = 0,
            ById = 1,
            Outstanding = 2
        }

        /// <summary>
        /// Unknown (-1, for a payroll whose Defaults hold no country) aside, members number from
        /// zero in declaration order; inserting a member shifts every later one.
        /// </summary>
        public enum CountryCode
        {
            Unknown = -1,
            SouthAfrica,
            Botswana,
            Zimbabwe,
            Zambia,
            Namibia,
            Australia,
            NewZealand,
            Other
        }

        public enum EmailType
        {
            [Display(Name = "Other")]
            Other,
            [Display(Name = "Work")]
            Work,
            [Display(Name = "Personal")]
            Personal
        }

        /// <summary>
        /// Implicit values run from 0 to 4 in declaration order.
        /// </summary>
        public enum LeaveAppStatus
        {
            Pending,
            Approved,
            Declined,
            Applied,
            Cancelled
        }
        #endregion
    }
}
