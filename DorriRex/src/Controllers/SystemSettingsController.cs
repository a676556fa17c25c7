using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Globalization;
using System.Linq;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Payroll system settings (rows of _rtblSystem), the schema checks made at start-up, and the
    /// installing of the employee change tracking. The session is opened in the constructor, so
    /// Dispose must be called.
    /// </summary>
    public class SystemSettingsController : ISystemSettingsController, IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public SystemSettingsManager SystemSettingsManager;
        public readonly ISession Session;

        /// <summary>The setting that holds the id of the last pay-advice PDF sent to ZalsaZo.</summary>
        public readonly string zalsaZoPayAdviceIdSettingName = "ZalsaZo Last Pay Advice PDF Id";

        /// <summary>The setting that holds the date from which leave balances are exported to ZalsaZo.</summary>
        public readonly string zalsaZoLeaveBalanceFromDateSettingName = "ZalsaZo Leave Balance From Date";

        public SystemSettingsController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            SystemSettingsManager = new SystemSettingsManager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }
            SystemSettingsManager = null;
        }

        /// <summary>
        /// True when the table holds a column of that name.
        /// </summary>
        public bool IsColumnAvailableInTable(string tableName, string columnName)
        {
            var count = Session.CreateSQLQuery(
                    "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = :pTableName AND COLUMN_NAME = :pColumnName")
                .SetParameter("pTableName", tableName)
                .SetParameter("pColumnName", columnName)
                .UniqueResult();
            return Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// Installs the _iptblEmployeesChanged table, its index and the triggers that fill it,
        /// where they are not there yet. Returns false with the database's message on failure.
        /// </summary>
        public bool ConfigureEmployeeChangeSince(out string message)
        {
            message = string.Empty;
            try
            {
                Session.CreateSQLQuery(ResourceHelper.SpEmployeeChangeSince).ExecuteUpdate();
                return true;
            }
            catch (Exception ex)
            {
                message = ex.GetBaseException().Message;
                return false;
            }
        }

        /// <summary>
        /// The id of the last pay-advice PDF exported; 0 when none has been (the setting is then
        /// created with the value 0).
        /// </summary>
        public int GetLastProcessPdfId()
        {
            int.TryParse(SystemSettingsManager.GetPayrollSystemSettingValue(zalsaZoPayAdviceIdSettingName), out var lastPdfId);
            return lastPdfId;
        }

        public void updatePayrollSystemSettingValue(string identityName, string identityValue)
        {
            SystemSettingsManager.updatePayrollSystemSettingValue(identityName, identityValue);
        }

        /// <summary>
        /// The date leave balances are exported from; DateTime.MinValue when it was never set.
        /// </summary>
        public DateTime GetLeaveBalanceFromDate()
        {
            DateTime.TryParse(SystemSettingsManager.GetPayrollSystemSettingValue(zalsaZoLeaveBalanceFromDateSettingName),
                CultureInfo.InvariantCulture, DateTimeStyles.None, out var fromDate);
            return fromDate;
        }

        /// <summary>
        /// Stores the date of the last leave balances exported, creating the setting if needed.
        /// </summary>
        public void SetLeaveBalanceFromDate(DateTime fromDate)
        {
            SystemSettingsManager.GetPayrollSystemSettingValue(zalsaZoLeaveBalanceFromDateSettingName);
            SystemSettingsManager.updatePayrollSystemSettingValue(zalsaZoLeaveBalanceFromDateSettingName,
                fromDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
