/*
 * Reads and writes name/value settings in _rtblSystem through raw SQL on the payroll session, and
 * appends log entries to the log tables. Reading a missing setting inserts it with value '0'. A
 * read followed by createPayrollSystemSetting for the same name therefore leaves two rows, and
 * later reads of that setting throw because the read expects at most one.
 */
using NHibernate;
using System.Linq;

namespace DorriRex.Managers
{
    public class SystemSettingsManager
    {
        private readonly ISession _payrollSession;

        public SystemSettingsManager(ISession payrollSession)
        {
            _payrollSession = payrollSession;
        }

        /// <summary>
        /// Returns the value of the setting. With no row, a row with value '0' is inserted and '0'
        /// is returned; more than one row, or a database error, throws.
        /// </summary>
        public string GetPayrollSystemSettingValue(string settingIdentiy)

        {
            string identityText = "0";
            var identityValues = _payrollSession.CreateSQLQuery(
                                    "select  cValue   " +
                                    "from _rtblSystem   " +
                                    "where  cIdentity = :pSettingIdentity")
                        .SetParameter("pSettingIdentity", settingIdentiy)
                        .List<string>();
            if (identityValues.Any())
            {
                identityText = identityValues.Single();

            }
            else
            {                    
                _payrollSession.CreateSQLQuery(
                "Insert into _rtblSystem   " +
                "(cIdentity, cValue)   " +
                "VALUES(:pSettingIdentity, '0')")
                .SetParameter("pSettingIdentity", settingIdentiy).ExecuteUpdate();
            }
            return identityText;

        }
        /// <summary>
        /// Inserts without checking for an existing row with the same identity; the statement is
        /// run through UniqueResult.
        /// </summary>
        public void createPayrollSystemSetting(string identityName, string defaultValue)
        {
            _payrollSession.CreateSQLQuery(
                "Insert into _rtblSystem   " +
                "(cIdentity, cValue)   " +
                "VALUES(:pSettingIdentity, :pIdentityValue)")
                .SetParameter("pSettingIdentity", identityName)
                .SetParameter("pIdentityValue", defaultValue).UniqueResult();
        }

        /// <summary>
        /// Changes every row with that identity; when none exists, nothing is written and no error
        /// is raised.
        /// </summary>
        public void updatePayrollSystemSettingValue(string identityName, string identiyValue)
        {
                _payrollSession.CreateSQLQuery(
                    "Update _rtblSystem   " +
                    "SET cValue = :pIdentityValue   " +
                    "Where cIdentity = :pSettingIdentity")
                    .SetParameter("pSettingIdentity", identityName)
                    .SetParameter("pIdentityValue", identiyValue).UniqueResult();
        }
        public void WriteLogsToDB(int severity, string message)
        {
            // Adds master entry 199 named 'MCS' only when it is missing. The SELECT TOP 1 reads
            // from _btblLogMaster itself, so if that table has no rows at all, nothing is
            // inserted.
            string sqlQuery =
                $@"insert into [_btblLogMaster] ([iLogOrdinal],[cLogName]) select top 1 199, 'MCS' from [_btblLogMaster] where not exists (select 1 from [_btblLogMaster] where [iLogOrdinal] = 199)";


             _payrollSession.CreateSQLQuery(sqlQuery).UniqueResult();

                // Each detail row links to master 199, stamps both group time and logged time with
                // the database server's current time, and is tagged 'MCS'.
                sqlQuery =
                    $@"insert into [_btblLogDetails] (iLogMasterID, dGroupTime, dTimeLogged, iSeverity, cDetails, cAddInfo, cApplication) " +
                    $" values " +
                    $"(199, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, :pmSeverity, :pmDetails, :pmAddInfo, 'MCS')";

                // :pmAddInfo is written as an empty string.
                _payrollSession.CreateSQLQuery(sqlQuery)
                    .SetParameter("pmSeverity", severity)
                    .SetParameter("pmAddInfo", string.Empty)
                    .SetParameter("pmDetails", message).UniqueResult();
        }
    }
}
