/*
 * Gathers the lookup category names as shared string constants, so callers pass one agreed value
 * instead of repeating literals.
 */
namespace DorriRex
{
    /// <summary>
    /// Declares only constants, so it is used through the type name and holds no instance state.
    /// </summary>
    public class LookupTypes
    {
        public const string Employee = "Employee";
        public const string Aboriginal = "Aboriginal";
        public const string Country = "Country";
        public const string Gender = "Gender";
        public const string JobClassification = "JobClassification";
        public const string Location = "Location";
        public const string MaritalStatus = "MaritalStatus";
        public const string State = "State";
        public const string Title = "Title";
        public const string WorkersComp = "WorkersComp";
        public const string UserDefinedLeave = "UserDefinedLeave";
        public const string LeaveReason = "LeaveReason";
    }
}
