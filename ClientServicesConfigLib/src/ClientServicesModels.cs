/*
 * Defines the shared models for client integrations: enums for integration kinds, message kinds
 * and payroll database kinds, a message record, a per-database settings row, and holders for the
 * ZalsaZo and SBR settings. DbListTable brings together the database credentials, the API
 * connection, the SFTP settings and the polling settings. Each polling interval sits beside a
 * matching Previous...DateTime property. Its constructor fills configuration only, and all
 * run-state properties keep their defaults until callers set them.
 */
using System;
using System.Windows.Forms;
using WebAPIConnectLib;

namespace ClientServicesConfigLib
{
    /// <summary>
    /// Values run from WebAPI = 0 to SBR = 3, then Sbr = 4, ZalsaZoSftp = 5 and SignalRHub = 6, so
    /// SBR and Sbr are never equal as enum values.
    /// </summary>
    public enum IntegrationTypeEnum
    {
        WebAPI,
        ATO,
        ZalsaZo,
        SBR,
        // Each name is compared as text with a database's IntegrationTypes, so each keeps a
        // value of its own.
        Sbr,
        /// <summary>
        /// These take their numbers from their position, so inserting a member above them shifts
        /// the integer of every later member.
        /// </summary>
        ZalsaZoSftp,
        SignalRHub
    }

    /// <summary>
    /// MeError is 0 and MeLog is 1, and each alias shares one of those values. Warning follows the
    /// last alias (StatusMessage = 1), so Warning is 2 and Debug is 3. Enum.Parse is case-sensitive
    /// by default, which is why both "Error" and "error" exist as names.
    /// </summary>
    public enum MessageEnum
    {
        MeError,
        MeLog,
        // The names the callers use for the same two kinds of message.
        Error = MeError,
        error = MeError,
        ErrorMessage = MeError,
        Log = MeLog,
        Information = MeLog,
        information = MeLog,
        Info = MeLog,
        StatusMessage = MeLog,
        Warning,
        Debug
    };

    /// <summary>
    /// DbtypeValbedor is 0 and DbtypeFenteVik is 1. Because the aliases share those values, DbType
    /// == DbTypeEnum.Galnomex is true for any Valbedor value. Compare by value rather than by
    /// ToString text, which may return any name that shares the value.
    /// </summary>
    public enum DbTypeEnum
    {
        DbtypeValbedor,
        DbtypeFenteVik,
        // The SQL Server payroll database, under each name its callers use.
        Valbedor = DbtypeValbedor,
        SqlDatabase = DbtypeValbedor,
        Galnomex = DbtypeValbedor,
        Reader = DbtypeValbedor,
        // The Access payroll database, under each name its callers use.
        FenteVik = DbtypeFenteVik,
        Fentevik = DbtypeFenteVik,
        WePortal = DbtypeFenteVik,
        WagesEasy = DbtypeFenteVik,
        // Compared as text with the /sbr --dbtype value, so it keeps a value of its own.
        Payroll
    };

    /// <summary>
    /// Holds one message for one database. MessageType is free text rather than a MessageEnum, so
    /// callers choose the spelling.
    /// </summary>
    public class MessageClass
    {
        public MessageClass() { }

        public MessageClass(string dbDescription, DateTime messageDate, string messageType, string messageDetails)
        {
            DbDescription = dbDescription;
            MessageDate = messageDate;
            MessageType = messageType;
            MessageDetails = messageDetails;
        }

        public string DbDescription { get; set; }

        public DateTime MessageDate { get; set; }

        public string MessageType { get; set; }

        public string MessageDetails { get; set; }
     }
    
    /// <summary>
    /// Holds one configured database and its run-state. The constructor sets the credentials,
    /// intervals and SFTP values. SuccessfullyConnected, FailCount, the Previous...DateTime stamps,
    /// LastProcessedAuditId and the webhook settings are left at false, 0 or DateTime.MinValue.
    /// </summary>
    public class DbListTable
    {
        public DbListTable() { }

        /// <summary>
        /// The dbType parameter comes before integrationTypes here, while the assignments below set
        /// them in the other order. Positional callers must follow this parameter list. The eight
        /// api and proxy arguments are not kept as properties; they only go into ApiConnection.
        /// </summary>
        public DbListTable(string dbListId, string dbDescription, DbTypeEnum dbType, string integrationTypes, string dbString,
            string dbServerName, string dbName, string dbUserName, string dbPassword, string commonDbName,
            string commonDbServerName, string commonDbUserName, string commonDbPassword, bool? bypassSignalR,
            string apiKey, string apiUserName, string apiPassword, string apiUrl, string hubUrl, string proxyUrl,
            string proxyUsername, string proxyPassword, int intervalEmployeeChangesSeconds, int intervalRefreshSettingsSeconds,
            int intervalCheckPayrollSeconds, int intervalCheckLeaveSeconds, int intervalCheckTransImportSeconds, bool extraLogging,
            string sftpUrl, string sftpUsername, string sftpPassword, string sSHFileLocation, string sftpIncomingFolder,
            string sftpOutgoingFolder, string sftpIncomingLeaveFolder, string sftpProxyUrl, string sftpProxyUsername, string sftpProxyPassword,
            int intervalZalsaZoCheckEmployeeChanges, int intervalZalsaZoCheckPayAdviceChanges, SbrConfiguration sbrConfig
            )
        {
            DbListId = dbListId;
            DbDescription = dbDescription;
            IntegrationTypes = integrationTypes;
            DbType = dbType;
            DbString = dbString;
            DbServerName = dbServerName;
            DbName = dbName;
            DbUserName = dbUserName;
            DbPassword = dbPassword;
            CommonDbName = commonDbName;
            CommonDbServerName = commonDbServerName;
            CommonDbUserName = commonDbUserName;
            CommonDbPassword = commonDbPassword;
            // Nullable, so null is a third state, apart from true and false, that readers must
            // handle.
            BypassSignalRforDatabase = bypassSignalR;

            IntervalEmployeeChangesSeconds = intervalEmployeeChangesSeconds;
            IntervalRefreshSettingsSeconds = intervalRefreshSettingsSeconds;
            IntervalCheckPayrollSeconds = intervalCheckPayrollSeconds;
            IntervalCheckLeaveSeconds = intervalCheckLeaveSeconds;
            IntervalCheckTransImportSeconds = intervalCheckTransImportSeconds;
            ExtraLogging = extraLogging;
            
            SFTPUrl = sftpUrl;
            SFTPUsername = sftpUsername;
            SFTPPassword = sftpPassword;
            SSHFileLocation = sSHFileLocation;
            SFTPIncomingFolder = sftpIncomingFolder;
            SFTPOutgoingFolder = sftpOutgoingFolder;
            SFTPIncomingLeaveFolder = sftpIncomingLeaveFolder;
            SFTPProxyUrl = sftpProxyUrl;
            SFTPProxyUsername = sftpProxyUsername;
            SFTPProxyPassword = sftpProxyPassword;

            IntervalZalsaZoCheckEmployeeChanges = intervalZalsaZoCheckEmployeeChanges;
            IntervalZalsaZoCheckPayAdviceChanges = intervalZalsaZoCheckPayAdviceChanges;

            // Each constructor call builds a new connection object. The arguments are passed in
            // the order apiKey, apiUserName, apiPassword, apiUrl, hubUrl, proxyUrl, proxyUsername,
            // proxyPassword.
            ApiConnection = new ApiConnectClass(apiKey,apiUserName, apiPassword, apiUrl, hubUrl, proxyUrl, proxyUsername,
                proxyPassword);

            // The reference is stored as passed, so it may be null, and changes made through the
            // caller's object show here too.
            SbrConfig = sbrConfig;
        }

        public string DbListId { get; set; }

        public string DbDescription { get; set; }

        public DbTypeEnum DbType { get; set; }

        public string IntegrationTypes { get; set; }

        public string DbString { get; set; }

        public string DbServerName { get; set; }

        public string DbName { get; set; }

        public string DbUserName { get; set; }

        public string DbPassword { get; set; }

        public string CommonDbName { get; set; }

        public string CommonDbServerName { get; set; }

        public string CommonDbUserName { get; set; }

        public string CommonDbPassword { get; set; }

        public bool? BypassSignalRforDatabase { get; set; }

        /// <summary>
        /// Stays false until a caller sets it; the constructor does not test the connection.
        /// </summary>
        public bool SuccessfullyConnected { get; set; }

        public int FailCount { get; set; }

        /// <summary>
        /// Unlike the other Previous...DateTime properties, this one has no matching interval
        /// property in this class.
        /// </summary>
        public DateTime PreviousPostLookupsDateTime { get; set; }

        public int IntervalEmployeeChangesSeconds { get; set; }

        public DateTime PreviousEmployeeChangesDateTime { get; set; }

        public int IntervalRefreshSettingsSeconds { get; set; }

        public DateTime PreviousRefreshSettingsDateTime { get; set; }

        public int IntervalCheckPayrollSeconds { get; set; }

        public DateTime PreviousCheckPayrollDateTime { get; set; }

        public int IntervalCheckLeaveSeconds { get; set; }

        public DateTime PreviousCheckLeaveDateTime { get; set; }

        public int IntervalCheckTransImportSeconds { get; set; }

        public DateTime PreviousCheckTransImportDateTime { get; set; }

        /// <summary>
        /// SBR checks have a stamp here but no interval property of their own.
        /// </summary>
        public DateTime PreviousCheckSBRDateTime { get; set; }

        public bool ExtraLogging { get; set; }

        public string SFTPUrl { get; set; }

        public string SFTPUsername { get; set; }

        public string SFTPPassword { get; set; }

        public string SSHFileLocation { get; set; }

        public string SFTPIncomingFolder { get; set; }

        public string SFTPOutgoingFolder { get; set; }

        public string SFTPIncomingLeaveFolder { get; set; }

        public string SFTPProxyUrl { get; set; }

        public string SFTPProxyUsername { get; set; }

        public string SFTPProxyPassword { get; set; }

        public int IntervalZalsaZoCheckEmployeeChanges { get; set; }

        public DateTime PreviousIntervalZalsaZoCheckEmployeeChanges { get; set; }

        public int IntervalZalsaZoCheckPayAdviceChanges { get; set; }

        public DateTime PreviousIntervalZalsaZoCheckPayAdviceChanges { get; set; }

        public ApiConnectClass ApiConnection { get; set; }

        public SbrConfiguration SbrConfig { get; set; }

        /// <summary>
        /// Starts at 0 when not set.
        /// </summary>
        public long LastProcessedAuditId { get; set; }
        public DateTime PreviousCheckAuditWebhookDateTime { get; set; }
        /// <summary>
        /// The constructor does not take this value, so it stays 0 unless a caller assigns it.
        /// </summary>
        public int IntervalCheckAuditWebhookSeconds { get; set; }
        /// <summary>
        /// Defaults to false, because the constructor never sets it.
        /// </summary>
        public bool WebhooksEnabled { get; set; }
    }

    /// <summary>
    /// Holds the ZalsaZo file-transfer and polling settings on their own. DbListTable also
    /// keeps a parallel copy in its SFTP... and IntervalZalsaZo... properties. Nothing here
    /// keeps the two copies in sync.
    /// </summary>
    public class ZalsaZoConfiguration
    {
        public string SFTPUrl { get; set; }

        public string SFTPUsername { get; set; }

        public string SFTPPassword { get; set; }

        public string SSHFileLocation { get; set; }

        public string SFTPIncomingFolder { get; set; }

        public string SFTPOutgoingFolder { get; set; }

        public string SFTPIncomingLeaveFolder { get; set; }

        public string ProxyUrl { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }

        public int IntervalCheckEmployeeChanges { get; set; }

        public int IntervalCheckPayAdviceChanges { get; set; }

        /// <summary>
        /// This is the only constructor, so there is no parameterless way to create the object.
        /// </summary>
        public ZalsaZoConfiguration(string sftpUrl, string sftpUsername, string sftpPassword, string sSHFileLocation, string sftpIncomingFolder, 
            string sftpOutgoingFolder, string sftpIncomingLeaveFolder, string proxyUrl, string proxyUsername, string proxyPassword, 
            int intervalCheckEmployeeChanges, int intervalCheckPayAdviceChanges)
        {
            SFTPUrl = sftpUrl;
            SFTPUsername = sftpUsername;
            SFTPPassword = sftpPassword;
            SSHFileLocation = sSHFileLocation;
            SFTPIncomingFolder = sftpIncomingFolder;
            SFTPOutgoingFolder = sftpOutgoingFolder;
            SFTPIncomingLeaveFolder = sftpIncomingLeaveFolder;
            // These names drop the SFTP prefix that DbListTable uses (SFTPProxyUrl and so on), so
            // copying between the two classes needs a by-hand mapping.
            ProxyUrl = proxyUrl;
            ProxyUsername = proxyUsername;
            ProxyPassword = proxyPassword;
            IntervalCheckEmployeeChanges = intervalCheckEmployeeChanges;
            IntervalCheckPayAdviceChanges = intervalCheckPayAdviceChanges;
        }
    }

    /// <summary>
    /// Holds the settings for SBR lodgements: AUSkey material, organisation and product names,
    /// retry limits and a working folder. It has no constructor, so unset numbers are 0 and unset
    /// strings are null.
    /// </summary>
    public class SbrConfiguration
    {
        public string AusKeyXml { get; set; }
        public string AusKeyIdentifier { get; set; }
        public string AusKeyPassword { get; set; }
        public string OrganisationName { get; set; }

        public string ProductName { get; set; }

        /// <summary>
        /// Every read returns the running Windows Forms application's version. The setter throws
        /// away the value it is given, so assignments compile but nothing is stored.
        /// </summary>
        public string ProductVersion
        {
            get => Application.ProductVersion;
            set { }
        }

        /// <summary>
        /// MaxRetries and RetrySeconds are 0 unless set.
        /// </summary>
        public int MaxRetries { get; set; }
        public int RetrySeconds { get; set; }
        public string WorkingDirectory { get; set; }
    }

   
}
