/*
 * Dispatches on the first command-line argument to one of five modes. "/i" and "/u" install or
 * uninstall the executable as a Windows service. "/ato" runs SBR processing once, from positional
 * arguments. "/sbr" and "/sageapi" read named switches and run one gateway or standalone web API
 * operation. With no arguments the process runs as the service itself. Both switch-based modes
 * first regroup raw tokens so that several space-separated words after a switch become one value.
 * Results are reported through LogMessage, which writes to the Windows event log and falls back to
 * the console, and through process exit codes set by Environment.Exit.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using ClientServicesConfigLib;
using WebApiViewModels;
using System.Diagnostics;
using System.Net.Http;
using DorriRex;
using Newtonsoft.Json;
using SbrConnectLib;
using WebAPIConnectLib;
using Fclp;

using System.Linq.Expressions;

namespace EllaLor
{
    /// <summary>
    /// Binding target for the "/sageapi" switches. The parser fills each property from its mapped
    /// switch, and a property whose switch is absent and has no default stays null.
    /// </summary>
    public class McsStandaloneParameters
    {
        public string SageApi               { get; set; }
        /// <summary>
        /// Compared literally against "FenteVik" and "Valbedor". Any other value ends in the
        /// "option not found" path with exit code 1.
        /// </summary>
        public string DbType                { get; set; }
        /// <summary>
        /// Becomes the DbString of the DbListTable built for the FenteVik path.
        /// </summary>
        public string DbPath                { get; set; }
        /// <summary>
        /// Selects the standalone operation by exact, case-sensitive match against the case labels
        /// in Main.
        /// </summary>
        public string Option                { get; set; }
        /// <summary>
        /// Read only by the SendPayAdvices operation through Convert.ToInt32. A null value converts
        /// to 0, and non-numeric text throws FormatException, which the generic catch reports with
        /// the Failed exit code.
        /// </summary>
        public string BatchId               { get; set; }
        public string ApiUsername           { get; set; }
        public string ApiPassword           { get; set; }
        public string ApiKey                { get; set; }
        public string WebApiUrl             { get; set; }
        public string ProxyUrl              { get; set; }
        public string ProxyUsername         { get; set; }
        public string ProxyPassword         { get; set; }
        public string DbServerName          { get; set; }
        public string DbName                { get; set; }
        public string DbUserName            { get; set; }
        public string DbPassword            { get; set; }
    }
    /// <summary>
    /// Holds the entry point and the logging helpers shared by every command-line mode.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // if GalnomexClientServices needs to be installed and uninstalled
            // arg[0] = '/i' to install, '/u' to uninstall
            if (args.Length > 0)
            {
                // Each branch trims and lowercases only the first argument, so "/SBR " selects a
                // mode, while the remaining arguments keep their case and spacing.
                if (args[0].Trim().ToLower() == "/i")
                {
                    // Runs the installers in this executable's own file, then Main returns with
                    // nothing else done.
                    ManagedInstallerClass.InstallHelper(new string[] { @"/i", Assembly.GetExecutingAssembly().Location });
                }
                else if (args[0].Trim().ToLower() == "/u")
                {
                    ManagedInstallerClass.InstallHelper(new string[] { @"/u", Assembly.GetExecutingAssembly().Location });
                }
                else if (args[0].Trim().ToLower() == "/ato")
                {
                    // Expects positional arguments: args[1] is the database type, args[2] the
                    // server and args[3] the database name; args[4] is the password and args[5]
                    // the user name, both optional. A missing required position throws
                    // IndexOutOfRangeException, which the catch below prints.
                    try
                    {
                        // create a static McsConfig with a single ApiConfig to send to the SBR Workflow processor
                        ClientServicesConfigClass mcsConfig = new ClientServicesConfigClass();
                        // Only the exact text "Galnomex" selects that type, and anything else maps
                        // to FenteVik. Retries are configured as 2 attempts spaced 15 seconds
                        // apart.
                        mcsConfig.DbListArray.Add(new DbListTable { DbType = (args[1].Trim() == "Galnomex" ? DbTypeEnum.Galnomex : DbTypeEnum.FenteVik),
                                                                    DbServerName = args[2].Trim(),
                                                                    DbName = args[3].Trim(),
                                                                    DbPassword = (args.Length > 4 ? args[4].Trim() : ""),
                                                                    DbUserName = (args.Length > 5 ? args[5].Trim() : ""),
                                                                    IntegrationTypes = "Sbr",
                                                                    SbrConfig = new SbrConfiguration 
                                                                                {
                                                                                    RetrySeconds = 15,
                                                                                    MaxRetries = 2
                                                                                },
                                                                    DbDescription = "SBR"
                                                                  });
                        // The workflow reads its database list from the single-entry config
                        // assigned here, so the config must be complete before
                        // SbrProcessOutstandingRequests runs.
                        SbrWorkFlow atoGateway = new SbrWorkFlow { clientServicesConfigConfig = mcsConfig };
                        // Progress lines go straight to the console rather than the event log.
                        atoGateway.progLogs += delegate(string log) { Console.WriteLine(log); };
                        atoGateway.SbrProcessOutstandingRequests();
                    }
                    catch (Exception e)
                    {
                        // Returning from a void Main ends the process with exit code 0, so a
                        // failure here shows only in the console text.
                        Console.WriteLine("Error processing: " + e.ToString());
                        return;
                    }
                }
                else if (args[0].Trim().ToLower() == "/sbr")
                {
                    // preprocess arguments to meet FluentCommandLineParser format: '-a' = {arguments}
                    String currentArgument = "";
                    // Regroups tokens for the parser. For example,
                    // {"/sbr","/option","Send","Now","/clientid","7"} becomes
                    // {"/sbr","/option","Send Now","/clientid","7"}.
                    List<String> cleansedArgs = new List<string>();
                    foreach (var a in args)
                    {
                        // Any token beginning with "/" is treated as a switch, so a value that
                        // itself starts with "/" would be split off as a new switch.
                        if (a.StartsWith("/"))
                        {
                            // Flushes the words gathered since the previous switch as one value
                            // before recording the new switch. Two switches in a row add no empty
                            // value between them.
                            if (!String.IsNullOrWhiteSpace(currentArgument))
                            {
                                cleansedArgs.Add(currentArgument.Trim());
                            }
                            cleansedArgs.Add(a);
                            currentArgument = "";
                        }
                        else
                        {
                            // Each word gets a leading space, which the Trim on flush removes.
                            currentArgument += " " + a;
                        }
                    }
                    // Flushes the value of the final switch, which the loop leaves pending because
                    // no later switch follows it.
                    if (!String.IsNullOrWhiteSpace(currentArgument))
                    {
                        cleansedArgs.Add(currentArgument.Trim());
                        currentArgument = "";
                    }

                    // The regrouped array still contains the "/sbr" mode token itself as its first
                    // element.
                    String[] args2 = cleansedArgs.ToArray();
                    try
                    {
                        var p = new FluentCommandLineParser<LanneLiaParameters>();

                        // The required options are option, clientid, environment, dbtype, dbname,
                        // bmsname, bmsvendor and bmsversion. If any is missing, result.HasErrors
                        // is set.
                        p.Setup(arg => arg.Option).As('o', "option").Required();
                        p.Setup(arg => arg.ClientId).As('c', "clientid").Required();
                        // Defaults keep unset options from staying null: SbrHeaderId 0 and
                        // ProductId the text "0".
                        p.Setup(arg => arg.SbrHeaderId).As('s', "sbrheaderid").SetDefault(0);
                        p.Setup(arg => arg.ProductId).As('i', "productid").SetDefault("0");
                        p.Setup(arg => arg.Environment).As('e', "environment").Required();
                        p.Setup(arg => arg.DbType).As("dbtype").Required();
                        p.Setup(arg => arg.DbServerName).As("dbserver");
                        p.Setup(arg => arg.DbName).As("dbname").Required();
                        p.Setup(arg => arg.DbUserName).As("dbuser");
                        p.Setup(arg => arg.DbPassword).As("dbpass");
                        p.Setup(arg => arg.BmsName).As("bmsname").Required();
                        p.Setup(arg => arg.BmsVendor).As("bmsvendor").Required();
                        p.Setup(arg => arg.BmsVersion).As("bmsversion").Required();
                        p.Setup(arg => arg.FileName).As('f', "filename").SetDefault("");
                        // The default gateway is LanneLia, so the AccessATO path runs only when it
                        // is asked for explicitly.
                        p.Setup(arg => arg.Gateway).As('g', "gateway").SetDefault(SbrGateway.LanneLia);
                        p.Setup(arg => arg.UserId).As('u', "userid").SetDefault("");
                        p.Setup(arg => arg.Password).As('p', "password").SetDefault("");
                        p.Setup(arg => arg.SoftwareSubscriptionId).As("softwaresubscriptionid").SetDefault("");
                        p.Setup(arg => arg.id1).As("id1").SetDefault("");
                        p.Setup(arg => arg.id2).As("id2").SetDefault("");
                        p.Setup(arg => arg.id3).As("id3").SetDefault("");
                        p.Setup(arg => arg.id4).As("id4").SetDefault("");
                        // These empty-string defaults let the AccessATO checks below compare with
                        // "" and read Length without meeting null.
                        p.Setup(arg => arg.CmnDbServerName).As("cmndbserver").SetDefault("");
                        p.Setup(arg => arg.CmnDbName).As("cmndbname").SetDefault("");
                        p.Setup(arg => arg.CmnDbUserName).As("cmndbuser").SetDefault("");
                        p.Setup(arg => arg.CmnDbPassword).As("cmndbpass").SetDefault("");

                        var result = p.Parse(args2);
                        if (!result.HasErrors)
                        {
                            // Execute the appropriate Connect
                            if (!result.HasErrors)
                            {
                                McsExitCodes msxc = SbrConnectLib.McsExitCodes.OK;
                                // The AccessATO path validates its parameter combination before
                                // any workflow is created.
                                if (p.Object.Gateway == SbrGateway.AccessATO)
                                {
                                    string cmdParamErrors = "";
                                    // Errors accumulate into one message, separated by "\r\n"
                                    // after the first. For example, a missing common database plus
                                    // an empty softwaresubscriptionid gives two lines under the
                                    // "Invalid command line parameter combination" heading.
                                    if (p.Object.CmnDbServerName == "" || p.Object.CmnDbName == "")
                                    {
                                        cmdParamErrors = "The Access ATO gateway requires Common database details.";
                                    }
                                    if (p.Object.FileName != "")
                                    {
                                        cmdParamErrors += (cmdParamErrors.Length > 0 ? "\r\n" : "") + "The Access ATO gateway can't export XML files.";
                                    }
                                    if (p.Object.SoftwareSubscriptionId == "")
                                    {
                                        cmdParamErrors += (cmdParamErrors.Length > 0 ? "\r\n" : "") + "The Access ATO gateway requires softwaresubscriptionid to be populated.";
                                    }
                                    // id1 to id4 default to "", so a Length of zero means the
                                    // switch was absent or empty.
                                    if (p.Object.id1.Length == 0 || p.Object.id2.Length == 0 || p.Object.id3.Length == 0 || p.Object.id4.Length == 0)
                                    {
                                        cmdParamErrors += (cmdParamErrors.Length > 0 ? "\r\n" : "") + "The Access ATO gateway requires values for id1, id2, id3 & id4";
                                    }
                                    if (cmdParamErrors.Length > 0)
                                    {
                                        LogMessage(p.Object.DbName, MessageEnum.ErrorMessage, "Invalid command line parameter combination:\r\n" + cmdParamErrors);
                                        // Environment.Exit ends the process at once, so the
                                        // workflow below is never built and the catch blocks do
                                        // not run.
                                        System.Environment.Exit((int)McsExitCodes.InvalidParamsError);
                                    }

                                    ////** SBR transmit **////
                                    AagWorkflow atoGateway = new AagWorkflow(p.Object);
                                    // Every progress line from the workflow is written as an Error
                                    // entry, whatever its content.
                                    atoGateway.progLogs += delegate(string log)
                                    {
                                        LogMessage(p.Object.DbName, MessageEnum.ErrorMessage, log);
                                    };
                                    // The workflow's result becomes the process exit code further
                                    // down.
                                    msxc = atoGateway.ProcessRequest();
                                }
                                else
                                {
                                    // Every gateway other than AccessATO comes here and must have
                                    // both userid and password set.
                                    if (p.Object.UserId == "" || p.Object.Password == "")
                                    {
                                        LogMessage(p.Object.DbName, MessageEnum.ErrorMessage, "Invalid command line parameter combination: the LanneLia gateway requires login details.");
                                        System.Environment.Exit((int)McsExitCodes.InvalidParamsError);
                                    }
                                    LanneLiaWorkFlow scGateway = new LanneLiaWorkFlow(p.Object);
                                    scGateway.progLogs += delegate(string log)
                                    {
                                        LogMessage(p.Object.DbName, MessageEnum.ErrorMessage, log);
                                    };
                                    msxc = scGateway.ProcessRequest();
                                }
                                if (msxc == McsExitCodes.OK)
                                {
                                    // Success is logged as an Information entry, and every other
                                    // code as an Error entry that shows the enum name.
                                    LogMessage(p.Object.DbName, MessageEnum.StatusMessage, "STP Process completed successfully");
                                }
                                else
                                {
                                    LogMessage(p.Object.DbName, MessageEnum.ErrorMessage, "STP Process completed with exit code " + msxc.ToString());
                                }

                                // The exit code is the numeric value of the McsExitCodes result,
                                // with OK mapping to its own value.
                                System.Environment.Exit((int)msxc);
                            }
                            else
                            {
                                LogMessage(p.Object.DbName, MessageEnum.ErrorMessage, "Invalid command line parameters");
                                System.Environment.Exit((int)McsExitCodes.InvalidParamsError);
                            }
                        }
                        else
                        {
                            // Reached when a required option is missing or a value fails to
                            // convert. DbName may be unset here, and LogMessage then prints an
                            // empty description between the markers.
                            LogMessage(p.Object.DbName, MessageEnum.ErrorMessage, "Invalid command line parameters");
                            System.Environment.Exit((int)McsExitCodes.InvalidParamsError);
                        }
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        // Exceptions map to exit codes: UnauthorizedAccessException to
                        // UnauthorisedError and anything else to UnknownError. Both are logged
                        // with an empty database description.
                        LogMessage("", MessageEnum.ErrorMessage, e.ToString());
                        System.Environment.Exit((int)McsExitCodes.UnauthorisedError);
                    }
                    catch (Exception e)
                    {
                        LogMessage("", MessageEnum.ErrorMessage, e.ToString());
                        System.Environment.Exit((int)McsExitCodes.UnknownError);
                    }
                }
                else if (args[0].Trim().ToLower() == "/sageapi")
                {
                    // A standalone call - preprocess arguments to meet FluentCommandLineParser format: '-option' = {arguments}
                    String currentArgument = "";
                    List<String> cleansedArgs = new List<string>();
                    foreach (var a in args)
                    {
                        if (a.StartsWith("/"))
                        {
                            if (!String.IsNullOrWhiteSpace(currentArgument))
                            {
                                cleansedArgs.Add(currentArgument.Trim());
                            }
                            cleansedArgs.Add(a);
                            currentArgument = "";
                        }
                        else
                        {
                            currentArgument += " " + a;
                        }
                    }
                    if (!String.IsNullOrWhiteSpace(currentArgument))
                    {
                        cleansedArgs.Add(currentArgument.Trim());
                        currentArgument = "";
                    }

                    String[] args2 = cleansedArgs.ToArray();

                    // A McsStandalone built with a null table is created up front so the error
                    // paths and catch blocks have something to log through before parsing
                    // succeeds. It is replaced only on the FenteVik path.
                    McsStandalone mcsStandalone = new McsStandalone(null);

                    try
                    {
                        var p = new FluentCommandLineParser<McsStandaloneParameters>();

                        p.Setup(arg => arg.DbType               ).As("dbtype").Required();
                        p.Setup(arg => arg.DbPath               ).As("dbpath");
                        p.Setup(arg => arg.Option               ).As("option").Required();
                        p.Setup(arg => arg.BatchId              ).As("batchid");
                        // The required options are dbtype, option, apiuserid, apipassword, apikey
                        // and apiurl. The database and proxy options are optional.
                        p.Setup(arg => arg.ApiUsername          ).As("apiuserid").Required();
                        p.Setup(arg => arg.ApiPassword          ).As("apipassword").Required();
                        p.Setup(arg => arg.ApiKey               ).As("apikey").Required();
                        p.Setup(arg => arg.WebApiUrl            ).As("apiurl").Required();
                        p.Setup(arg => arg.ProxyUrl             ).As("proxyurl");
                        p.Setup(arg => arg.ProxyUsername        ).As("proxyusername");
                        p.Setup(arg => arg.ProxyPassword        ).As("proxypassword");
                        p.Setup(arg => arg.DbServerName         ).As("dbserver");
                        p.Setup(arg => arg.DbName               ).As("dbname");
                        p.Setup(arg => arg.DbUserName           ).As("dbuser");
                        p.Setup(arg => arg.DbPassword           ).As("dbpass");

                        var result = p.Parse(args2);
                        if (!result.HasErrors)
                        {
                            // Execute the appropriate Connect
                            // create and initialise a n McsStandalone object
                            ApiConnectClass apiConfig = new ApiConnectClass(p.Object.ApiKey, p.Object.ApiUsername, p.Object.ApiPassword, p.Object.WebApiUrl, "", "", "", "");

                            // Only the FenteVik type reaches an operation. Every other type falls
                            // through to the "option not found" exit.
                            if (p.Object.DbType == "FenteVik")
                            {
                                DbListTable dbTable = new DbListTable { DbType = (p.Object.DbType == "FenteVik" ? DbTypeEnum.FenteVik : DbTypeEnum.Galnomex),
                                                                        DbString = p.Object.DbPath,
                                                                        ApiConnection = apiConfig };

                                mcsStandalone = new McsStandalone(dbTable);
                                // Records the original, un-regrouped arguments joined by single
                                // spaces.
                                mcsStandalone.McsParams = String.Join(" ", args);
                                mcsStandalone.CallType = p.Object.Option;

                                // The web API is initialised before any operation is dispatched,
                                // so every case below runs against an initialised connection.
                                mcsStandalone.InitialWebApi(dbTable);

                                EvlaVo.McsSaExitCode msxc = EvlaVo.McsSaExitCode.OK;

                                switch (p.Object.Option)
                                {
                                    case "ConnectApi": msxc = mcsStandalone.McsConnectApi(dbTable); break;
                                    case "SendLookups": msxc = mcsStandalone.McsPostLookupsToWebApi(dbTable); break;
                                    case "SendLeaveBalances": msxc = mcsStandalone.PostWeEmpLeaveBalancesToWebApi(dbTable); break;
                                    case "SendPayAdvices":
                                        // Converts the batch id only for this case. A null id
                                        // becomes 0, and invalid text raises FormatException,
                                        // which the generic catch handles.
                                        int paySlipBatchId = Convert.ToInt32(p.Object.BatchId);
                                        msxc = mcsStandalone.McsPostPaySlipsToWebApi(dbTable, paySlipBatchId); break;
                                    case "SendEmployees": msxc = mcsStandalone.PostWeEmpDetailsToWebApi(dbTable); break;
                                    case "GetEmployees": msxc = mcsStandalone.GetWeEmpDetailsFromWebApi(dbTable); break;
                                    case "GetLeaveApplication": msxc = mcsStandalone.GetLeaveApplications(dbTable); break;
                                    // An unrecognised option logs through the real McsStandalone
                                    // and exits with 1 before the exit code below is reached.
                                    default:
                                        mcsStandalone.McsLogMessage("MCS Call not found", MessageEnum.ErrorMessage, "MCS option not found: " + p.Object.Option);
                                        System.Environment.Exit(1);
                                        break;
                                }
                                // Only an OK result logs a status entry named after the option.
                                // Other results exit silently with their numeric code.
                                if (msxc == EvlaVo.McsSaExitCode.OK)
                                {
                                    mcsStandalone.McsLogMessage("MCS " + p.Object.Option, MessageEnum.StatusMessage, "");
                                }
                                System.Environment.Exit((int)msxc);
                            }
                            else if (p.Object.DbType == "Valbedor")
                            {
                                LogMessage("This is Valbedor db.", MessageEnum.ErrorMessage, "Todo: MSC Standalone will be implement for Valbedor db in near future.");
                            }

                            // Reached for every database type other than FenteVik, including
                            // Valbedor after its own message. At this point mcsStandalone is still
                            // the placeholder built with a null table.
                            mcsStandalone.McsLogMessage("MCS Call not found", MessageEnum.ErrorMessage, "MCS option not found: " + p.Object.Option);
                            System.Environment.Exit(1);
                        }
                        else
                        {
                            // A parse failure, such as a missing required switch, is reported
                            // under the same "option not found" text with exit code 1.
                            mcsStandalone.McsLogMessage("MCS Call not found", MessageEnum.ErrorMessage, "MCS option not found: " + p.Object.Option);
                            System.Environment.Exit(1);
                        }
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        // The message puts the innermost exception text first and the outer
                        // exception's message second.
                        mcsStandalone.McsLogMessage("MCS unauthorized", MessageEnum.ErrorMessage, "Unauthorized " + GetMostInnerException(e).Message + "\n" + e.Message);
                        System.Environment.Exit((int)EvlaVo.McsSaExitCode.Unauthorized);
                    }
                    catch (System.Net.Http.UnsupportedMediaTypeException e)
                    {
                        mcsStandalone.McsLogMessage("MCS web error", MessageEnum.ErrorMessage, "HTTP Error" + GetMostInnerException(e).Message + "\n" + e.Message);
                        System.Environment.Exit((int)EvlaVo.McsSaExitCode.CommunicationFailure);
                    }
                    catch (FluentNHibernate.Cfg.FluentConfigurationException e)
                    {
                        mcsStandalone.McsLogMessage("MCS DB error", MessageEnum.ErrorMessage, "DB " + GetMostInnerException(e).Message + "\n" + e.Message);
                        // A database configuration failure exits with the literal code 2 instead
                        // of an McsSaExitCode value.
                        System.Environment.Exit(2);
                    }
                    catch (Exception e)
                    {
                        mcsStandalone.McsLogMessage("MCS unknown", MessageEnum.ErrorMessage, "Unknown " + GetMostInnerException(e).Message + "\n" + e.Message);
                        System.Environment.Exit((int)EvlaVo.McsSaExitCode.Failed);
                    }
                }
                else
                {
                    // An unrecognised first argument is logged and the process exits with code 1.
                    LogMessage("Invalid Command line params", MessageEnum.ErrorMessage, "Invalid command line parameters.");
                    System.Environment.Exit(1);
                }
            }
            else
            {
                // otherwise, run as execution as a service
                Console.WriteLine("No arguments");
                // With no arguments the process runs as a Windows service, and ServiceBase.Run
                // blocks until the service stops.
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] { new ClientServicesService() };
                ServiceBase.Run(ServicesToRun);
            }
        }

        /// <summary>
        /// Get the innermost exception from a list of nested exceptions
        /// </summary>
        static Exception GetMostInnerException(Exception e)
        {
            while (e.InnerException != null) e = e.InnerException;
            // Follows the InnerException chain to its end. For A wrapping B wrapping C the result
            // is C, and an exception with no inner one is returned as itself.
            return e;
        }

        /// <summary>
        /// Sends the same status text to two places: the event log and the standalone object's own
        /// logging.
        /// </summary>
        private static void LogMcsMessage(string cmdOption, string logMessageStr, McsStandalone mcsStandalone)
        {
            LogMessage(cmdOption , MessageEnum.StatusMessage, logMessageStr);
            mcsStandalone.McsLogMessage(cmdOption, MessageEnum.StatusMessage, logMessageStr);
        }

        /// <summary>
        /// Log any error found to EventLog
        /// </summary>
        public static void LogMessage(string dbDescription, MessageEnum messageType, string errorMessage)
        {
            // Any failure in this block, including missing rights to create the event source, is
            // caught and sent to the console.
            try
            {
                // On first use this creates a source and a log both named GalnomexService. Later
                // calls reuse them.
                if (!EventLog.SourceExists("GalnomexService"))
                    EventLog.CreateEventSource("GalnomexService", "GalnomexService");

                EventLog eventLog = new EventLog("GalnomexService") { Source = "GalnomexService" };
                // Only ErrorMessage becomes an Error entry, and every other message type is
                // written as Information.
                EventLogEntryType entryType = (messageType == MessageEnum.ErrorMessage ? EventLogEntryType.Error : EventLogEntryType.Information);
                // Entries read like "##SBR##: text", with the description wrapped in double hashes
                // so entries from different databases can be told apart.
                eventLog.WriteEntry(@"##" + dbDescription + @"##: " + errorMessage, entryType);
            }
            catch
            {
                // The console fallback prints only the message text, dropping both the description
                // and the entry type.
                Console.WriteLine(errorMessage);
            }
        }
    }
}
