namespace AuthorizationLib.Utils
{
    public static class EnumHelper
    {
        /// <summary>
        /// DatabaseTypeId of the system databases, which are never deleted. Their ids are below 1,
        /// as GetPayrollDatabaseTypes lists only the payroll types, from 1 up.
        /// </summary>
        public enum DatabaseType
        {
            LegacyDatabase = -1,
            AuthDatabase = 0
        }

        /// <summary>
        /// PayrollDatabase.Status; a new row's 0 is not enabled.
        /// </summary>
        public enum DatabaseStatus
        {
            Enabled = 1
        }
    }
}
