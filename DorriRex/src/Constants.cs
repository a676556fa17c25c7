namespace DorriRex
{
    /// <summary>
    /// Import source numbers paired with their text codes. Records compare against these values, so
    /// changing them breaks the matching.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Source value for a WebAPI import.
        /// </summary>
        public const int WebApiSource = 5;
        /// <summary>
        /// Text code paired with source 5.
        /// </summary>
        public const string WebApiSourceCode = "WebAPI";

        /// <summary>Source value for imported files.</summary>
        public const int ImportFileSource = 6;
        /// <summary>
        /// Text code paired with source 6.
        /// </summary>
        public const string ImportFileSourceCode = "ImportFile";

        /// <summary>Source value for ZalsaZo imports.</summary>
        public const int ZalsaZoImport = 11;

        /// <summary>Source code for rows from ZalsaZo.</summary>
        public const string ZalsaZoSourceCode = "SagePPL";

        /// <summary>
        /// Income type value for a working holiday maker.
        /// </summary>
        public const string Stp2IncomeType = "WHM";

        /// <summary>
        /// Change types as stored in the staged tables, the numbers of EmployeeEnums.EChangeType.
        /// Any other name, a new starter among them, is stored as Unknown (3), the number the
        /// new-starter checks look for.
        /// </summary>
        public enum ChangeType
        {
            Add = 0,
            Update = 1,
            Remove = 2,
            Unknown = 3
        }

        /// <summary>
        /// Leave application statuses as stored; Unknown (-1) for a name that is not one of them.
        /// </summary>
        public enum LeaveAppStatus
        {
            Unknown = -1,
            Pending = 0,
            Approved = 1,
            Declined = 2,
            Applied = 3,
            Cancelled = 4
        }
    }
}
