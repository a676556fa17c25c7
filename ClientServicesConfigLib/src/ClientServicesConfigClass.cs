/*
 * Loads, edits and saves a list of per-database connection settings kept in an XML file, whose
 * folder is read from a registry value under HKLM\Software or falls back to a fixed folder. The
 * constructor declares the DataTable schema, reads the file through a DataSet, deciphers the
 * secret columns and builds the DbListTable objects in DbListArray. The add, edit and delete
 * methods change that list, and WriteDbListArrayToFile then rebuilds every row from it,
 * re-enciphers the secrets and rewrites the whole file. When the file's IsHosted flag is true, an
 * extra column exists, and a non-delete save also posts the matching connection settings to a web
 * API. SaveAuditWatermark instead patches one element in place, and the logging members write and
 * read back Windows event log entries in a "##description##: time: message" layout.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using WebApiViewModels.ViewModels;
using WebAPIConnectLib;

namespace ClientServicesConfigLib
{
    public class ClientServicesConfigClass
    {
        /// <summary>
        /// Holds _dbList as its only table; ReadXml and WriteXml on this DataSet load and save the
        /// whole config file, so the table has to be added before the read.
        /// </summary>
        private readonly DataSet _configDs = new DataSet();
        private const string ClientServicesLogFolderDefault = @"C:\Galnomex\ConnectedClient\";  // This is the hardcoded path which is reduces customer intervention.
        /// <summary>
        /// Schema with one row per configured database, whose column names are the XML element
        /// names. The constructor declares them before reading, so an element missing from an older
        /// file comes back as DBNull, which ToString turns into an empty string.
        /// </summary>
        private readonly DataTable _dbList = new DataTable();

        /// <summary>
        /// Appended directly to the folder name, which is kept with a trailing backslash so the
        /// result is a full path.
        /// </summary>
        private const string ClientServicesConfigFilename = "ClientServicesConfig.xml";

        /// <summary>
        /// Key text for the cipher used on every secret column; reading deciphers and writing
        /// enciphers with this same key, so changing it leaves values in existing files unreadable.
        /// </summary>
        private const string HardCodedKey = "hardcodedkey";

        /// <summary>
        /// Name of the registry value under the vendor key that stores the config folder; when it
        /// is absent the default folder is used.
        /// </summary>
        private const string MCSConfigXmlLocation = "MCSConfigXmlLocation";
        /// <summary>
        /// Title of the message box shown when posting a hosted config to the web API reports a
        /// failure.
        /// </summary>
        private const string ConfigSaveErrorCaption =
            "GalnoMex Client Configuration";

        /// <summary>
        /// Filled from the event log by LoadMessageLog, with the newest entry first.
        /// </summary>
        public List<MessageClass> MessagesList = new List<MessageClass>();

        /// <summary>
        /// In-memory list that every save starts from: WriteDbListArrayToFile rebuilds all table
        /// rows from it, so a change made only in the DataTable would be lost on the next save.
        /// </summary>
        public List<DbListTable> DbListArray = new List<DbListTable>();

        /// <summary>
        /// Reads the file's write time on each access; nothing is cached.
        /// </summary>
        public DateTime LastModifiedDateTime { get { return GetLastModifiedDateTime(); } }

        /// <summary>
        /// Backed by the registry rather than a field, so each get re-reads the stored folder and
        /// each set may copy the config file and change the registry.
        /// </summary>
        public string ClientServicesConfigFolderName
        {
            get { return GetClientServicesLogFolder(); }
            set { SetClientServicesLogFolder(value); }
        }

        /// <summary>
        /// Example: folder D:\Cfg\ gives D:\Cfg\ClientServicesConfig.xml.
        /// </summary>
        public string ClientServicesConfigFileName { get { return ClientServicesConfigFolderName + ClientServicesConfigFilename; } }

        /// <summary>
        /// Constructor.  
        /// </summary>
        public ClientServicesConfigClass()
        {
            // The table name becomes the element name of each row in the XML, and
            // SaveAuditWatermark searches for rows by that same name.
            _dbList.TableName = "DBList";
            _dbList.Columns.Add("DBListId");
            _dbList.Columns.Add("DBDescription");
            _dbList.Columns.Add("DBType");
            _dbList.Columns.Add("IntegrationTypes");
            _dbList.Columns.Add("DBString");
            _dbList.Columns.Add("DBServerName");
            _dbList.Columns.Add("DBName");
            _dbList.Columns.Add("DBUserName");
            _dbList.Columns.Add("DBPassword");
            _dbList.Columns.Add("CommonDBName");
            _dbList.Columns.Add("CommonDBServerName");
            _dbList.Columns.Add("CommonDBUserName");
            _dbList.Columns.Add("CommonDBPassword");
            _dbList.Columns.Add("ApiKey");
            _dbList.Columns.Add("ApiUserName");
            _dbList.Columns.Add("ApiPassword");
            _dbList.Columns.Add("ApiUrl");
            _dbList.Columns.Add("HubUrl");

            _dbList.Columns.Add("ProxyUrl");
            _dbList.Columns.Add("ProxyUsername");
            _dbList.Columns.Add("ProxyPassword");
            _dbList.Columns.Add("IntervalEmployeeChangesSeconds");
            _dbList.Columns.Add("IntervalRefreshSettingsSeconds");
            _dbList.Columns.Add("IntervalCheckPayrollSeconds");
            _dbList.Columns.Add("IntervalCheckLeaveSeconds");
            _dbList.Columns.Add("IntervalCheckTransImportSeconds");
            _dbList.Columns.Add("ExtraLogging");
            _dbList.Columns.Add("SFTPUrl");
            _dbList.Columns.Add("SFTPUsername");
            _dbList.Columns.Add("SFTPPassword");
            _dbList.Columns.Add("SFTPPort");
            _dbList.Columns.Add("SSHFileLocation");
            _dbList.Columns.Add("SFTPIncomingFolder");
            _dbList.Columns.Add("SFTPOutgoingFolder");
            _dbList.Columns.Add("SFTPIncomingLeaveFolder");
            _dbList.Columns.Add("SFTPProxyUrl");
            _dbList.Columns.Add("SFTPProxyUsername");
            _dbList.Columns.Add("SFTPProxyPassword");
            _dbList.Columns.Add("IntervalZalsaZoCheckEmployeeChanges");
            _dbList.Columns.Add("IntervalZalsaZoCheckPayAdviceChanges");
            _dbList.Columns.Add("AusKeyXml");
            _dbList.Columns.Add("AusKeyIdentifier");
            _dbList.Columns.Add("AusKeyPassword");
            _dbList.Columns.Add("OrganisationName");
            _dbList.Columns.Add("ProductName");
            _dbList.Columns.Add("ProductVersion");
            _dbList.Columns.Add("MaxRetries");
            _dbList.Columns.Add("RetrySeconds");
            _dbList.Columns.Add("LastProcessedAuditId");
            _dbList.Columns.Add("IntervalCheckAuditWebhookSeconds");

            // The folder is created up front so that a first run, with no file yet, can later save
            // the file there.
            if (!Directory.Exists(ClientServicesConfigFolderName))
            {
                Directory.CreateDirectory(ClientServicesConfigFolderName);
            }
            var configFileExists = File.Exists(ClientServicesConfigFileName);
            var isHosted = false;
            if (configFileExists)
            {
                // Inserts IsHosted as false when the file lacks it, so the read on the next line
                // always finds an element to parse.
                SaveIsHosted();
                isHosted = GetIsHosted();
                if (isHosted)
                {
                    // The bypass column exists only for hosted installs; every later read and
                    // write of it sits behind the same hosted check, since indexing a column that
                    // doesn't exist throws.
                    _dbList.Columns.Add("BypassSignalRforDatabase");
                }
            }
            // Added after the optional hosted column, so the schema is complete before ReadXml
            // fills it.
            _configDs.Tables.Add(_dbList);

            if (configFileExists)
            {
                // Rows from the file fill _dbList, and each is then turned into a DbListTable, so
                // DbListArray mirrors the file once construction ends.
                _configDs.ReadXml(ClientServicesConfigFileName);
                foreach (DataRow dr in _dbList.Rows)
                {
                    var payrollDbPassword = "";
                    var commonDbPassword = "";
                    var apiUserName = "";
                    var apiPassword = "";
                    var proxyPassword = "";
                    var sftpPassword = "";
                    var sshFilelocation = "";
                    var sftpProxyPassword = "";
                    var sbrKeyXml = "";
                    var sbrKeyPassword = "";
                    bool? sbrBypassSignalR = null;

                    var sfb = new Blowfish(HardCodedKey);

                    var intSp_CheckEmployeeChanges = 3600;
                    var intSp_CheckPayAdviceChanges = 3600;
                    int.TryParse(dr["IntervalZalsaZoCheckEmployeeChanges"].ToString(),
                        out intSp_CheckEmployeeChanges);
                    int.TryParse(dr["IntervalZalsaZoCheckPayAdviceChanges"].ToString(), out intSp_CheckPayAdviceChanges);

                    // Secret columns hold hex text produced by the cipher; a blank column stays an
                    // empty string instead of being deciphered, matching the write path that
                    // stores blank secrets as empty.
                    if (dr["DBPassword"].ToString().Trim() != "")
                    {
                        payrollDbPassword = sfb.DecipherFromHexString(dr["DBPassword"].ToString().Trim());
                    }
                    if (dr["CommonDBPassword"].ToString().Trim() != "")
                    {
                        commonDbPassword = sfb.DecipherFromHexString(dr["CommonDBPassword"].ToString().Trim());
                    }
                    if (dr["ApiUserName"].ToString().Trim() != "")
                    {
                        apiUserName = sfb.DecipherFromHexString(dr["ApiUserName"].ToString().Trim());
                    }
                    if (dr["ApiPassword"].ToString().Trim() != "")
                    {
                        apiPassword = sfb.DecipherFromHexString(dr["ApiPassword"].ToString().Trim());
                    }
                    if (dr["ProxyPassword"].ToString().Trim() != "")
                    {
                        proxyPassword = sfb.DecipherFromHexString(dr["ProxyPassword"].ToString().Trim());
                    }
                    if (dr["SFTPPassword"].ToString().Trim() != "")
                    {
                        sftpPassword = sfb.DecipherFromHexString(dr["SFTPPassword"].ToString().Trim());
                    }
                    if (dr["SSHFileLocation"].ToString().Trim() != "")
                    {
                        sshFilelocation = sfb.DecipherFromHexString(dr["SSHFileLocation"].ToString().Trim());
                    }
                    if (dr["SFTPProxyPassword"].ToString().Trim() != "")
                    {
                        sftpProxyPassword = sfb.DecipherFromHexString(dr["SFTPProxyPassword"].ToString().Trim());
                    }
                    if (dr["AusKeyXml"].ToString().Trim() != "")
                    {
                        sbrKeyXml = sfb.DecipherFromHexString(dr["AusKeyXml"].ToString().Trim());
                    }
                    if (dr["AusKeyPassword"].ToString().Trim() != "")
                    {
                        sbrKeyPassword = sfb.DecipherFromHexString(dr["AusKeyPassword"].ToString().Trim());
                    }
                    if (isHosted)
                    {
                        // An empty value means false; any other text must be a boolean literal
                        // such as True or False, or Convert.ToBoolean throws. Outside hosted
                        // installs the value stays null.
                        sbrBypassSignalR = dr["BypassSignalRforDatabase"].ToString() != string.Empty &&
                                           Convert.ToBoolean(dr["BypassSignalRforDatabase"].ToString());
                    }
                    // Audit webhook trigger fields — NULLable columns so old rows load with
                    // the safe defaults (watermark 0, poll every 60s).
                    long lastProcessedAuditId = 0;
                    long.TryParse(dr["LastProcessedAuditId"].ToString(), out lastProcessedAuditId);
                    int auditPollSeconds = 60;
                    // When the text is empty or not a number, TryParse overwrites the 60 with 0,
                    // which is why the next line restores the default; negative stored values are
                    // replaced there as well.
                    int.TryParse(dr["IntervalCheckAuditWebhookSeconds"].ToString(), out auditPollSeconds);
                    if (auditPollSeconds <= 0) auditPollSeconds = 60; // defensive: never 0 (would spin)

                    // Only an exact match of the type text compared here selects that enum value;
                    // any other text, including a different casing, selects the other one. An
                    // empty IntegrationTypes becomes the WebAPI enum name. The four plain
                    // intervals and ExtraLogging go through Convert, so each must hold a number or
                    // boolean text or the load throws; only the trans-import interval falls back,
                    // to 600. MaxRetries and RetrySeconds default to 3 and 120, and the
                    // organisation, product name and version are fixed values rather than the
                    // stored columns.
                    var dbla = new DbListTable(dr["DBListId"].ToString(), dr["DBDescription"].ToString(), dr["DBType"].ToString() == "Valbedor" ? DbTypeEnum.Valbedor : DbTypeEnum.Fentevik
                        , string.IsNullOrEmpty(dr["IntegrationTypes"].ToString()) ? IntegrationTypeEnum.WebAPI.ToString() : dr["IntegrationTypes"].ToString()
                        , dr["DBString"].ToString(), dr["DBServerName"].ToString(), dr["DBName"].ToString(), dr["DBUserName"].ToString(), payrollDbPassword
                        , dr["CommonDBName"].ToString(), dr["CommonDBServerName"].ToString(), dr["CommonDBUserName"].ToString(), commonDbPassword
                        , sbrBypassSignalR
                        , dr["ApiKey"].ToString(), apiUserName, apiPassword, dr["ApiUrl"].ToString(), dr["HubUrl"].ToString()
                        , dr["ProxyUrl"].ToString(), dr["ProxyUsername"].ToString(), proxyPassword
                        , Convert.ToInt32(dr["IntervalEmployeeChangesSeconds"].ToString())
                        , Convert.ToInt32(dr["IntervalRefreshSettingsSeconds"].ToString())
                        , Convert.ToInt32(dr["IntervalCheckPayrollSeconds"].ToString())
                        , Convert.ToInt32(dr["IntervalCheckLeaveSeconds"].ToString())
                        , Convert.ToInt32(dr["IntervalCheckTransImportSeconds"] != null && !string.IsNullOrEmpty(dr["IntervalCheckTransImportSeconds"].ToString()) ? dr["IntervalCheckTransImportSeconds"].ToString() : 600.ToString())
                        , Convert.ToBoolean(dr["ExtraLogging"].ToString())
                        , dr["SFTPUrl"].ToString()
                        , dr["SFTPUsername"].ToString(), sftpPassword, sshFilelocation, dr["SFTPIncomingFolder"].ToString(), dr["SFTPOutgoingFolder"].ToString(), dr["SFTPIncomingLeaveFolder"].ToString()
                        , dr["SFTPProxyUrl"].ToString(), dr["SFTPProxyUsername"].ToString(), sftpProxyPassword, intSp_CheckEmployeeChanges
                        , intSp_CheckPayAdviceChanges
                        , new SbrConfiguration()
                        {
                            AusKeyXml = sbrKeyXml,
                            AusKeyIdentifier = dr["AusKeyIdentifier"].ToString(),
                            AusKeyPassword = sbrKeyPassword,
                            OrganisationName = "TelmeVan",
                            ProductName = "MCS",
                            ProductVersion = Application.ProductVersion,
                            MaxRetries = !string.IsNullOrEmpty(dr["MaxRetries"].ToString()) ? Convert.ToInt32(dr["MaxRetries"].ToString()) : 3,
                            RetrySeconds = !string.IsNullOrEmpty(dr["RetrySeconds"].ToString()) ? Convert.ToInt32(dr["RetrySeconds"].ToString()) : 120
                        })
                    {
                        // Set through an initializer after construction, so the constructor call
                        // needs no watermark arguments.
                        LastProcessedAuditId = lastProcessedAuditId,
                        IntervalCheckAuditWebhookSeconds = auditPollSeconds 
                    };
                    DbListArray.Add(dbla );
                }

            }
        }

        /// <summary>
        /// Loads the file again on every call and reads the first IsHosted element. A missing file
        /// or element means not hosted, while text that isn't a boolean literal makes
        /// Convert.ToBoolean throw.
        /// </summary>
        public bool GetIsHosted()
        {
            var isHosted = false;
            if (File.Exists(ClientServicesConfigFileName))
            {
                var xDoc = new XmlDocument();
                xDoc.Load(ClientServicesConfigFileName);
                if (xDoc.GetElementsByTagName("IsHosted").Count != 0)
                {
                    isHosted = Convert.ToBoolean(xDoc.GetElementsByTagName("IsHosted").Item(0).InnerText);
                }
            }
            return isHosted;
        }

        /// <summary>
        /// Only adds the element when it is missing, placing it first under the root; an element
        /// that already exists keeps its value whatever is passed. A null argument writes false.
        /// </summary>
        public void SaveIsHosted(bool? IsHosted = null)
        {
            if (File.Exists(ClientServicesConfigFileName))
            {
                var xDoc = new XmlDocument();
                xDoc.Load(ClientServicesConfigFileName);
                // NewDataSet is the root element name a DataSet without a custom name writes,
                // which is the case for _configDs.
                var newDataSet = xDoc.SelectSingleNode(@"//NewDataSet");
                if(xDoc.GetElementsByTagName("IsHosted").Count == 0)
                {
                    var isHosted = xDoc.CreateElement("IsHosted");
                    isHosted.InnerText = !IsHosted.HasValue ? "false" : IsHosted.Value.ToString();
                    newDataSet.PrependChild(isHosted);
                    xDoc.Save(ClientServicesConfigFileName);
                }
            }
        }

        /// <summary>
        /// Rebuilds MessagesList from the service's event log. When the source does not exist yet,
        /// it is created and the method returns with the list unchanged, because a new source has
        /// no entries to read.
        /// </summary>
        public void LoadMessageLog()
        {
            if (!EventLog.SourceExists("GalnomexService"))
            {
                EventLog.CreateEventSource("GalnomexService", "GalnomexService");
                return;
            }

            var evEventLog = new EventLog("GalnomexService");
            evEventLog.Source = "GalnomexService";
            MessagesList.Clear();
            // Entries are reversed so the most recent comes first.
            foreach (EventLogEntry ev in evEventLog.Entries.Cast<EventLogEntry>().Reverse())
            {
                // Splits text in the layout LogMessage writes. Example: "##Payroll##: T: msg" has
                // its last ## at index 9, so Substring(2, 7) gives Payroll, and Substring(13)
                // skips the "##: " separator to give "T: msg". A description containing ## moves
                // the split to its last occurrence, and an entry without ## makes Substring throw.
                MessagesList.Add(new MessageClass(ev.Message.Substring(2, ev.Message.LastIndexOf("##", StringComparison.Ordinal) - 2)
                                        , ev.TimeWritten
                                        , ev.EntryType == EventLogEntryType.Error ? "Error" : "Log"
                                        , ev.Message.Substring(ev.Message.LastIndexOf("##", StringComparison.Ordinal) + 4)));
            }
        }
        /// <summary>
        /// Adds a database unless an entry with the same DbString and DbName pair already exists,
        /// in which case it throws instead. The new entry gets a fresh GUID as its DbListId, and
        /// its SFTP and interval fields come from the configuration object. The whole list is then
        /// saved with apiKey, so a hosted install posts the entries that share that key.
        /// </summary>
        public void AddToDbList(string dbDescription, DbTypeEnum dbType,
            string integrationTypes, string dbString, string dbServerName, string dbName, string dbUserName, string dbPassword,
            string commonDbName, string commonDbServerName, string commonDbUserName, string commonDbPassword,
            bool? bypassSignalR, string apiKey, string apiUserName, string apiPassword, string apiUrl, string hubUrl,
             string proxyUrl, string proxyUsername, string proxyPassword, int intervalEmployeeChangesSeconds, int intervalRefreshSettingsSeconds
            , int intervalCheckPayrollSeconds, int intervalCheckLeaveSeconds, int intervalCheckTransImportSeconds, bool extraLogging
            , ZalsaZoConfiguration zalsaZoConfig, SbrConfiguration sbrConfig)
        {
            if (!DbListArray.Any(dbla => dbla.DbString == dbString && dbla.DbName == dbName))
            {
                DbListArray.Add(new DbListTable(Guid.NewGuid().ToString(), dbDescription, dbType
                    , integrationTypes, dbString, dbServerName, dbName, dbUserName, dbPassword
                    , commonDbName, commonDbServerName, commonDbUserName, commonDbPassword
                    , bypassSignalR, apiKey, apiUserName, apiPassword, apiUrl, hubUrl, proxyUrl, proxyUsername, proxyPassword
                    , intervalEmployeeChangesSeconds, intervalRefreshSettingsSeconds, intervalCheckPayrollSeconds
                    , intervalCheckLeaveSeconds, intervalCheckTransImportSeconds, extraLogging,zalsaZoConfig.SFTPUrl, zalsaZoConfig.SFTPUsername, zalsaZoConfig.SFTPPassword,
                    zalsaZoConfig.SSHFileLocation, zalsaZoConfig.SFTPIncomingFolder, zalsaZoConfig.SFTPOutgoingFolder,
                    zalsaZoConfig.SFTPIncomingLeaveFolder, zalsaZoConfig.ProxyUrl,zalsaZoConfig.ProxyUsername, zalsaZoConfig.ProxyPassword,
                    zalsaZoConfig.IntervalCheckEmployeeChanges, zalsaZoConfig.IntervalCheckPayAdviceChanges, sbrConfig));
                WriteDbListArrayToFile(false, apiKey);
            }
            else
            {
                throw new Exception("Database name already exists");
            }
        }

        /// <summary>
        /// Overwrites the fields of the entry with this id in place, keeping its DbListId, its
        /// audit watermark and its poll interval, which are not parameters here. The bypass flag
        /// changes only on hosted installs, the API fields are replaced by a new ApiConnectClass,
        /// and the SBR settings are copied field by field into the existing SbrConfig object.
        /// </summary>
        public void EditFromDbList(string dbListId, string dbDescription, DbTypeEnum dbType,
            string integrationTypes, string dbString, string dbServerName, string dbName, string dbUserName, string dbPassword,
            string commonDbName, string commonDbServerName, string commonDbUserName, string commonDbPassword,
            bool? bypassSignalR, string apiKey, string apiUserName, string apiPassword, string apiUrl, string hubUrl
            , string proxyUrl, string proxyUsername, string proxyPassword, int intervalEmployeeChangesSeconds, int intervalRefreshSettingsSeconds
            , int intervalCheckPayrollSeconds, int intervalCheckLeaveSeconds, int intervalCheckTransImportSeconds, bool extraLogging
            , string sftpUrl, string sftpUsername, string sftpPassword, string sSHFileLocation, string sftpIncomingFolder
            , string sftpOutgoingFolder, string sftpIncomingLeaveFolder, string sftpProxyUrl, string sftpProxyUsername
            , string sftpProxyPassword, int intervalCheckEmployeeChanges, int intervalCheckPayAdviceChanges, SbrConfiguration sbrConfig)
        {
            // Looked up by DbListId, the GUID assigned when the entry was added.
            var dbla = DbListArray.Single(d => d.DbListId == dbListId);
            if (dbla != null)
            {
                dbla.DbType = dbType;
                dbla.IntegrationTypes = integrationTypes;
                dbla.DbDescription = dbDescription;
                dbla.DbString = dbString;
                dbla.DbServerName = dbServerName;
                dbla.DbName = dbName;
                dbla.DbUserName = dbUserName;
                dbla.DbPassword = dbPassword;
                dbla.CommonDbName = commonDbName;
                dbla.CommonDbServerName = commonDbServerName;
                dbla.CommonDbUserName = commonDbUserName;
                dbla.CommonDbPassword = commonDbPassword;
                // Re-read from the file on each edit rather than cached.
                var isHosted = GetIsHosted();
                if (isHosted)
                {
                    dbla.BypassSignalRforDatabase = bypassSignalR;
                }
                dbla.ApiConnection = new ApiConnectClass(apiKey, apiUserName, apiPassword, apiUrl, hubUrl, proxyUrl, proxyUsername, proxyPassword);
                dbla.IntervalEmployeeChangesSeconds = intervalEmployeeChangesSeconds;
                dbla.IntervalRefreshSettingsSeconds = intervalRefreshSettingsSeconds;
                dbla.IntervalCheckPayrollSeconds = intervalCheckPayrollSeconds;
                dbla.IntervalCheckLeaveSeconds = intervalCheckLeaveSeconds;
                dbla.IntervalCheckTransImportSeconds = intervalCheckTransImportSeconds;
                dbla.ExtraLogging = extraLogging;
                dbla.SFTPUrl = sftpUrl;
                dbla.SFTPUsername = sftpUsername;
                dbla.SFTPPassword = sftpPassword;
                dbla.SSHFileLocation = sSHFileLocation;
                dbla.SFTPIncomingFolder = sftpIncomingFolder;
                dbla.SFTPOutgoingFolder = sftpOutgoingFolder;
                dbla.SFTPIncomingLeaveFolder = sftpIncomingLeaveFolder;
                dbla.SFTPProxyUrl = sftpProxyUrl;
                dbla.SFTPProxyUsername = sftpProxyUsername;
                dbla.SFTPProxyPassword = sftpProxyPassword;
                dbla.IntervalZalsaZoCheckEmployeeChanges = intervalCheckEmployeeChanges;
                dbla.IntervalZalsaZoCheckPayAdviceChanges = intervalCheckPayAdviceChanges;
                dbla.SbrConfig.AusKeyXml = sbrConfig.AusKeyXml;
                dbla.SbrConfig.AusKeyIdentifier = sbrConfig.AusKeyIdentifier;
                dbla.SbrConfig.AusKeyPassword = sbrConfig.AusKeyPassword;
                dbla.SbrConfig.ProductName = sbrConfig.ProductName;
                dbla.SbrConfig.ProductVersion = sbrConfig.ProductVersion;
                dbla.SbrConfig.OrganisationName = sbrConfig.OrganisationName;
                dbla.SbrConfig.MaxRetries = sbrConfig.MaxRetries;
                dbla.SbrConfig.RetrySeconds = sbrConfig.RetrySeconds;
                // Saves the whole list; apiKey picks which entries a hosted install posts.
                WriteDbListArrayToFile(false, apiKey);
            }
            else
            {
                throw new Exception("Couldn't find record to edit");
            }
        }

        /// <summary>
        /// Removes the entry and rewrites the file with isDelete true, so a delete posts nothing to
        /// the web API.
        /// </summary>
        public void DeleteFromDbList(string dbListId)
        {
            var dbla = DbListArray.Single(d => d.DbListId == dbListId);
            if (dbla != null)
            {
                DbListArray.Remove(dbla);
                WriteDbListArrayToFile(true);
            }
            else
            {
                throw new Exception("Couldn't find record to delete");
            }
        }


        // Save a mini view model to the Db but only save for the web API connection
        private void WriteDbListArrayToFile(bool isDelete, string apiKey = null)
        {
            // Rows are cleared and rebuilt from DbListArray on every save, so the file always
            // matches the list, including any entries removed from it.
            _dbList.Rows.Clear();
            var configDatabaseToSave = new List<ClientServerConnectionView>();
            ClientServerConnectionView configDatabase = null;
            // Read from the file before the rewrite, because the rewrite goes through the DataSet
            // and the flag is put back afterwards.
            var isHosted = GetIsHosted();
            var apiUrl = "";
            foreach (var db in DbListArray)
            {
                var dr = _dbList.NewRow();
                var payrollDbPassword = "";
                var commonDbPassword = "";
                var apiUserName = "";
                var apiPassword = "";
                var proxyPassword = "";
                var sftpPassword = "";
                var sshFileLocation = "";
                var sftpProxyPassword = "";
                var sbrKeyXml = "";
                var sbrKeyPassword = "";

                var sfb = new Blowfish(HardCodedKey);

                // Each secret is trimmed and then enciphered to hex; blank values are written as
                // empty strings, which the load path skips deciphering.
                if (db.DbPassword.Trim() != "")
                {
                    payrollDbPassword = sfb.EncipherToHexString(db.DbPassword.Trim());
                }
                if (db.CommonDbPassword.Trim() != "")
                {
                    commonDbPassword = sfb.EncipherToHexString(db.CommonDbPassword.Trim());
                }
                if (db.ApiConnection.UserName.Trim() != "")
                {
                    apiUserName = sfb.EncipherToHexString(db.ApiConnection.UserName.Trim());
                }
                if (db.ApiConnection.Password.Trim() != "")
                {
                    apiPassword = sfb.EncipherToHexString(db.ApiConnection.Password.Trim());
                }
                if (db.ApiConnection.ProxyPassword.Trim() != "")
                {
                    proxyPassword = sfb.EncipherToHexString(db.ApiConnection.ProxyPassword.Trim());
                }
                if (db.SFTPPassword.Trim() != "")
                {
                    sftpPassword = sfb.EncipherToHexString(db.SFTPPassword.Trim());
                }
                if (db.SSHFileLocation.Trim() != "")
                {
                    sshFileLocation = sfb.EncipherToHexString(db.SSHFileLocation.Trim());
                }
                if (db.SFTPProxyPassword.Trim() != "")
                {
                    sftpProxyPassword = sfb.EncipherToHexString(db.SFTPProxyPassword.Trim());
                }
                if (!string.IsNullOrEmpty(db.SbrConfig.AusKeyXml))
                {
                    sbrKeyXml = sfb.EncipherToHexString(db.SbrConfig.AusKeyXml.Trim());
                }
                if (!string.IsNullOrEmpty(db.SbrConfig.AusKeyPassword))
                {
                    sbrKeyPassword = sfb.EncipherToHexString(db.SbrConfig.AusKeyPassword.Trim());
                }

                dr["DBListId"] = db.DbListId;
                dr["DBDescription"] = db.DbDescription;

                // Written as one of two fixed texts; on load, only the exact text compared there
                // picks the first type.
                if (db.DbType == DbTypeEnum.Valbedor)
                {
                    dr["DBType"] = "Valbedor";
                }
                else
                {
                    dr["DBType"] = "FenteVik";
                }
                dr["IntegrationTypes"] = db.IntegrationTypes;
                dr["DBString"] = db.DbString;
                dr["DBServerName"] = db.DbServerName;
                dr["DBName"] = db.DbName;
                dr["DBUserName"] = db.DbUserName;
                dr["DBPassword"] = payrollDbPassword;
                dr["CommonDBName"] = db.CommonDbName;
                dr["CommonDBServerName"] = db.CommonDbServerName;
                dr["CommonDBUserName"] = db.CommonDbUserName;
                dr["CommonDBPassword"] = commonDbPassword;
                if (isHosted)
                {
                    // Only hosted installs have this column; writing it otherwise would throw.
                    dr["BypassSignalRforDatabase"] = db.BypassSignalRforDatabase;
                }
                dr["ApiKey"] = db.ApiConnection.ApiKey;
                dr["ApiUserName"] = apiUserName;
                dr["ApiPassword"] = apiPassword;
                dr["ApiUrl"] = db.ApiConnection.Url;
                dr["HubUrl"] = db.ApiConnection.HubUrl;
                dr["ProxyUrl"] = db.ApiConnection.ProxyUrl;
                dr["ProxyUsername"] = db.ApiConnection.ProxyUsername; ;
                dr["ProxyPassword"] = proxyPassword;
                dr["IntervalEmployeeChangesSeconds"] = db.IntervalEmployeeChangesSeconds;
                dr["IntervalRefreshSettingsSeconds"] = db.IntervalRefreshSettingsSeconds;
                dr["IntervalCheckPayrollSeconds"] = db.IntervalCheckPayrollSeconds;
                dr["IntervalCheckLeaveSeconds"] = db.IntervalCheckLeaveSeconds;
                dr["IntervalCheckTransImportSeconds"] = db.IntervalCheckTransImportSeconds;
                dr["ExtraLogging"] = db.ExtraLogging;
                dr["SFTPUrl"] = db.SFTPUrl;
                dr["SFTPUsername"] = db.SFTPUsername;
                dr["SFTPPassword"] = sftpPassword;
                dr["SSHFileLocation"] = sshFileLocation;
                dr["SFTPIncomingFolder"] = db.SFTPIncomingFolder;
                dr["SFTPOutgoingFolder"] = db.SFTPOutgoingFolder;
                dr["SFTPIncomingLeaveFolder"] = db.SFTPIncomingLeaveFolder;
                dr["SFTPProxyUrl"] = db.SFTPProxyUrl;
                dr["SFTPProxyUsername"] = db.SFTPProxyUsername;
                dr["SFTPProxyPassword"] = sftpProxyPassword;
                dr["IntervalZalsaZoCheckEmployeeChanges"] = db.IntervalZalsaZoCheckEmployeeChanges;
                dr["IntervalZalsaZoCheckPayAdviceChanges"] = db.IntervalZalsaZoCheckPayAdviceChanges;
                dr["AusKeyXml"] = db.SbrConfig.AusKeyXml;
                dr["AusKeyIdentifier"] = db.SbrConfig.AusKeyIdentifier;
                dr["OrganisationName"] = db.SbrConfig.OrganisationName;
                dr["ProductName"] = db.SbrConfig.ProductName;
                dr["ProductVersion"] = db.SbrConfig.ProductVersion;
                dr["AusKeyXml"] = sbrKeyXml;
                dr["AusKeyPassword"] = sbrKeyPassword;
                dr["MaxRetries"] = db.SbrConfig.MaxRetries;
                dr["RetrySeconds"] = db.SbrConfig.RetrySeconds;
                // SaveAuditWatermark updates the in-memory value as well, so a later full rewrite
                // here keeps the latest watermark.
                dr["LastProcessedAuditId"] = db.LastProcessedAuditId;
                dr["IntervalCheckAuditWebhookSeconds"] = db.IntervalCheckAuditWebhookSeconds;

                _dbList.Rows.Add(dr);

                // Entries sharing the caller's key are collected for the web API post; their
                // password fields carry the enciphered hex text, not plain text. With a null key,
                // only entries whose ApiKey is null match.
                if (db.ApiConnection.ApiKey == apiKey)
                {
                    configDatabase = new ClientServerConnectionView()
                    {
                        CommonDbServerName = db.CommonDbServerName,
                        CommonDbName = db.CommonDbName,
                        CommonDbUserName = db.CommonDbUserName,
                        CommonDbPassword = commonDbPassword,
                        PayrollDbServerName = db.DbServerName,
                        PayrollDbName = db.DbName,
                        PayrollDbUserName = db.DbUserName,
                        PayrollDbPassword = payrollDbPassword,
                        ApiKey = db.ApiConnection.ApiKey,
                        BypassSignalR = db.BypassSignalRforDatabase
                    };
                    configDatabaseToSave.Add(configDatabase);
                }
            }

           // The URL of the first entry with that key, or null when none matches.
           apiUrl = DbListArray
                           .Where(a => a.ApiConnection.ApiKey == apiKey)
                           .Select(a => a.ApiConnection.Url)
                           .FirstOrDefault();

            // Rewrites the whole file from the DataSet.
            _configDs.WriteXml(ClientServicesConfigFileName);
            // Puts IsHosted back, using the value read before the write, when the rewritten file
            // lacks it; when the element is still present, it is left as it is.
            SaveIsHosted(isHosted);

            // Only non-delete saves on hosted installs post the collected settings. Errors the
            // connector raises are logged through Wac_OnLogError, and when
            // DescribeConfigSaveFailure returns a description, it is shown to the user.
            if (!isDelete && isHosted == true)
            {
                var wec = new WebApiConnect();
                wec.OnLogError += Wac_OnLogError;
                var postResponse = wec.PostMCSClientConfigtoAuthDB(configDatabaseToSave, apiUrl);
                var postMessage = WebApiConnect.DescribeConfigSaveFailure(postResponse, apiUrl);
                if (postMessage != null)
                {
                    MessageBox.Show(
                        postMessage,
                        ConfigSaveErrorCaption,
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                }
            }


        }

        /// <summary>
        /// Update just the audit-webhook watermark for one database and persist it,
        /// patching only that element of the config file in place.
        /// </summary>
        public void SaveAuditWatermark(string dbListId, long lastProcessedAuditId)
        {
            try
            {
                // Keep the in-memory element's watermark current for consistency.
                var row = DbListArray.SingleOrDefault(d => d.DbListId == dbListId);
                if (row != null) row.LastProcessedAuditId = lastProcessedAuditId;

                // The in-memory value was already updated, so it holds even when there is no file
                // to patch.
                if (!File.Exists(ClientServicesConfigFileName)) return;

                // Patching the loaded XML instead of calling WriteDbListArrayToFile leaves every
                // other element untouched, avoids re-enciphering secrets and never posts to the
                // web API.
                var xDoc = new XmlDocument();
                xDoc.Load(ClientServicesConfigFileName);

                // Each <DBList> node carries a <DBListId> child as its unique key.
                foreach (XmlNode node in xDoc.GetElementsByTagName("DBList"))
                {
                    var idNode = node.SelectSingleNode("DBListId");
                    // Rows without an id or with another id are skipped; only the first match is
                    // changed, and then the loop stops.
                    if (idNode == null || idNode.InnerText != dbListId) continue;

                    var wmNode = node.SelectSingleNode("LastProcessedAuditId");
                    if (wmNode == null)
                    {
                        // Back-compat: config written before this column existed.
                        wmNode = xDoc.CreateElement("LastProcessedAuditId");
                        node.AppendChild(wmNode);
                    }
                    wmNode.InnerText = lastProcessedAuditId.ToString();
                    break;
                }

                // Saved even when no row matched, which leaves the content as it was loaded.
                xDoc.Save(ClientServicesConfigFileName);
            }
            catch (Exception)
            {
                // A failed watermark write is ignored so that processing is not aborted.
            }
        }

        /// <summary>
        /// Handler for the web API connector's error event; the error is logged under the
        /// description Save.
        /// </summary>
        void Wac_OnLogError(string errorMessage)
        {
            LogMessage("Save", MessageEnum.MeError, errorMessage);
        }

        /// <summary>
        /// Moves the config location. When the new folder differs from the current one, it must
        /// exist; the current file is copied into it, overwriting any file there, and the registry
        /// value is set to the folder with a trailing backslash. The old file stays where it was.
        /// An empty name deletes the value, so the default folder is used again.
        /// </summary>
        public void SetClientServicesLogFolder(string FolderName)
        {
            RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey(@"Software", true);
            // Read through the property, so the comparison is against the registry value or the
            // default.
            var existingPath = ClientServicesConfigFolderName;

            if (FolderName != existingPath)
            {
                if (!string.IsNullOrEmpty(FolderName) && !Directory.Exists(FolderName))
                {
                    throw new Exception("Folder doesn't exist, or cannot be accessed: " + FolderName);
                }
                var SrcFilename = existingPath + ClientServicesConfigFilename;

                //update the registry so new users appy correctly
                var rkGalnomex = rkLocalMachine.OpenSubKey(@"Galnomex", true);
                if (rkGalnomex == null)
                {
                    // CreateSubKey's result is not kept, so the key is reopened writable below.
                    rkLocalMachine.CreateSubKey("Galnomex");
                }

                rkGalnomex = rkLocalMachine.OpenSubKey(@"Galnomex", true);
                // If the key still cannot be opened, a non-empty folder is an error and an empty
                // one does nothing.
                if (rkGalnomex == null)
                {
                    if (!string.IsNullOrEmpty(FolderName))
                    {
                        throw new Exception("Unable to create Galnomex settings folder.");
                    }
                }
                else if (!string.IsNullOrEmpty(FolderName))
                {
                    // Example: D:\Cfg becomes D:\Cfg\ so the file name can be appended.
                    if (!FolderName.EndsWith(@"\"))
                    {
                        FolderName = FolderName + @"\";
                    }

                    if (Directory.Exists(FolderName))
                    {
                        if (File.Exists(SrcFilename))
                        {//copy the current file to the new destination
                            File.Copy(SrcFilename, FolderName + ClientServicesConfigFilename, true);
                        }

                        rkGalnomex.SetValue(MCSConfigXmlLocation, FolderName);
                    }
                    else
                    {
                        throw new Exception("Cannot find folder " + FolderName);
                    }
                }
                else
                {
                    rkGalnomex.DeleteValue(MCSConfigXmlLocation);
                }
            }
        }

        /// <summary>
        /// Opens the keys read-only and falls back to the default folder when the vendor key or the
        /// value is missing. A stored value without a trailing backslash gets one, so callers can
        /// append a file name.
        /// </summary>
        public string GetClientServicesLogFolder()
        {
            RegistryKey rkGalnomex = Registry.LocalMachine.OpenSubKey(@"Software");
            if (rkGalnomex != null)
            {
                rkGalnomex = rkGalnomex.OpenSubKey(@"Galnomex");
            }
            if (rkGalnomex == null)
            {
                return ClientServicesLogFolderDefault;
            }

            var galnomexLogFolderValue = rkGalnomex.GetValue(MCSConfigXmlLocation);
            if (galnomexLogFolderValue == null)
            {
                return ClientServicesLogFolderDefault;
            }

            var folderName = System.Convert.ToString(galnomexLogFolderValue);
            if (!folderName.EndsWith(@"\"))
            {
                folderName = folderName + @"\";
            }
            return folderName;

        }

        /// <summary>
        /// FileInfo does not throw for a missing file; in that case LastWriteTime reports a fixed
        /// early default time instead.
        /// </summary>
        public DateTime GetLastModifiedDateTime()
        {
            var file = new FileInfo(ClientServicesConfigFileName);
            try
            {
                return file.LastWriteTime;
            }
            finally
            {
                file = null;
            }
        }

        /// <summary>
        /// Static form with the same body as LogMessage, for callers without an instance. It writes
        /// "##description##: time: message", the layout LoadMessageLog splits; MeLog entries are
        /// Information and every other type is Error. If any step fails, only the message text goes
        /// to the console.
        /// </summary>
        public static void LogMessageSignalR(string dbDescription, MessageEnum messageType, string errorMessage)
        {
            try
            {
                if (!EventLog.SourceExists("GalnomexService"))
                {
                    EventLog.CreateEventSource("GalnomexService", "GalnomexService");
                }
                var eventLog = new EventLog("GalnomexService");
                eventLog.Source = "GalnomexService";
                var eventLogEntryType = messageType == MessageEnum.MeLog ? EventLogEntryType.Information : EventLogEntryType.Error;
                var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                eventLog.WriteEntry("##" + dbDescription + "##" + ": " + timestamp + ": " + errorMessage, eventLogEntryType);
            }
            catch
            {
                Console.WriteLine(errorMessage);
            }
        }

        /// <summary>
        /// Instance form used inside this class. It has the same layout and fallback as
        /// LogMessageSignalR, so entries from both load the same way.
        /// </summary>
        public void LogMessage(string dbDescription, MessageEnum messageType, string errorMessage)
        {
            try
            {
                if (!EventLog.SourceExists("GalnomexService"))
                {
                    EventLog.CreateEventSource("GalnomexService", "GalnomexService");
                }
                var eventLog = new EventLog("GalnomexService");
                eventLog.Source = "GalnomexService";
                var eventLogEntryType = messageType == MessageEnum.MeLog ? EventLogEntryType.Information : EventLogEntryType.Error;
                var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                eventLog.WriteEntry("##" + dbDescription + "##" + ": " + timestamp + ": " + errorMessage, eventLogEntryType);
            }
            catch
            {
                Console.WriteLine(errorMessage);
            }
        }

        /// <summary>
        /// The part of the service a message comes from; logged where a database description goes.
        /// </summary>
        public enum MessageProcessSection
        {
            Application
        }

        /// <summary>
        /// Logs with the enum name, for example Application, in the description slot.
        /// </summary>
        public void LogMessage(MessageProcessSection section, MessageEnum messageType, string errorMessage)
        {
            LogMessage(section.ToString(), messageType, errorMessage);
        }

        /// <summary>
        /// Opens the file with exclusive read and write access and closes it at once. An
        /// IOException, which also covers a missing file, counts as locked; other exceptions, such
        /// as access denied, are not caught and reach the caller.
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            try
            {
                using (File.Open(filePath, FileMode.Open)) { }
            }
            catch (IOException)
            {
                return true;
            }

            return false;
        }
    }
}
