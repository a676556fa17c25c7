/*
 * Reads reference data from a Valbedor database and pushes it to the web API: leave reasons, user
 * defined fields and pay frequencies. It also answers SignalR requests for live leave reasons, the
 * company default super fund and the payroll database country. The post methods share one pattern:
 * check the database type, read through a controller, post the list, and log the outcome with
 * failure text cut to fit the event log. The SignalR handlers write a status code and JSON into
 * the message. They return an error dictionary that has an entry only when the controller returned
 * null. The SFTP import downloads each new XML file, imports it through ProcessXmlFiles, moves the
 * remote file to Processed or InvalidXML depending on the result, and uploads a CSV error log when
 * rows failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using ClientServicesConfigLib;
using DorriRex.Controllers;
using Newtonsoft.Json;
using RalreNo;
using WebAPIConnectLib;
using WebApiViewModels.ViewModels;
using WebUtils.Utils;
using SignalRCore;
using static WebApiViewModels.Utils.EmployeeEnums;
using DorriRex;

namespace EllaLor
{
    public partial class ClientServicesService : ServiceBase
    {
        /// <summary>
        /// This runs only for Valbedor databases; other types are skipped without logging. All
        /// exceptions are logged, never rethrown, so one failing database does not stop the caller.
        /// </summary>
        private void PostLeaveReasonListToApi(DbListTable dblt)
        {
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                    var webApi = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                        "PostLeaveReasonListToApi Server: " + dblt.DbServerName + " DB: " + dblt.DbName);
                    using var valbedorController = new LeaveReasonsController(GetValbedorDBContext(dblt));
                    // ToList runs the query once, so the Any check and the Count in the log
                    // message below do not query the database again.
                    var leaveReasonViews = valbedorController.GetLeaveReasons().ToList();
                    if (leaveReasonViews.Any())
                    {
                        //post to API
                        if (dblt.ExtraLogging)
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                "LeaveReason records to send " + leaveReasonViews.Count() + " records", true);
                        // The whole list goes out in a single request, so there is no partial
                        // success to track; the response decides the log outcome for every record
                        // at once.
                        var response = webApi.PostLeaveReasonViewListHttpResponse(leaveReasonViews);

                        if (response.IsSuccessStatusCode())
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Posted all Leave reasons",
                                    true);
                        }
                        else
                        {
                            //Showing the first 1000 chars so the event log can actually show the error message
                            var error = response.ErrorMessages;
                            // Messages over 1000 characters are cut to their first 999, so a
                            // 1500-character error logs 999 characters, while one of exactly 1000
                            // characters is logged whole.
                            LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                "PostLeaveReasonListToApi failed.  Error: " +
                                (error.Length > 1000 ? error.Substring(0, 999) : error), true);
                        }
                    }
                    else if (dblt.ExtraLogging)
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info, "No leave reason in Valbedor", true);
                }
            }
            catch (Exception ex)
            {
                // This catch also covers GetWebApiConnect, controller construction and the query,
                // so a database or connection failure is logged the same way as a failed post.
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "Post LeaveReasonToWebApi Error: " + GetInnerExceptionMessages(ex),
                    true);
            }
        }

        /// <summary>
        /// Handles a SignalR request and answers through msg. The returned dictionary is filled
        /// only when the controller returns null; an exception leaves it empty and is reported
        /// through the status code and InternalError instead.
        /// </summary>
        private Dictionary<string, string> GetLiveLeaveReasonsServices(SignalRMessage msg, DbListTable dblt)
        {
            // The controller is created outside the try, so a failure while building the context
            // propagates to the caller; once it exists, the finally below disposes it on every
            // path.
            var valbedorController = new LeaveReasonsController(GetValbedorDBContext(dblt));
            var errors = new Dictionary<string, string>();
            try
            {
                //get leaveReasonCode, if there is none - get all leave reasons
                var leaveReasonCode = string.Empty;
                // A missing key leaves the code empty, which selects the unfiltered query further
                // down.
                if (msg.RequestParams.ContainsKey("leaveReasonCode"))
                {
                    leaveReasonCode = msg.RequestParams["leaveReasonCode"];
                }
                var page = 1;
                if (msg.RequestParams.ContainsKey("page"))
                {
                    // A value that is not a number does not keep the default of 1: TryParse writes
                    // 0 into page when parsing fails, so "abc" requests page 0.
                    int.TryParse(msg.RequestParams["page"], out page);
                }
                var pageSize = 1000;
                if (msg.RequestParams.ContainsKey("pageSize"))
                {
                    // In the same way, an unparsable pageSize becomes 0 rather than staying 1000.
                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                }

                PagedObject<LeaveReasonView> leaveReasons = new PagedObject<LeaveReasonView>();
                // An explicitly empty leaveReasonCode parameter is treated the same as a missing
                // one and passed on as null.
                if (leaveReasonCode == string.Empty)
                {
                    leaveReasons = valbedorController.GetLiveLeaveReasonsExtended(page, pageSize, null);
                }
                else
                {
                    leaveReasons = valbedorController.GetLiveLeaveReasonsExtended(page, pageSize, leaveReasonCode);
                }
                // Only a null result counts as not found; an empty page is still serialized and
                // returned with OK.
                if (leaveReasons != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(leaveReasons);
                }
                else
                {
                    // On this path msg.Response is left untouched, and the caller gets the reason
                    // under the ErrorBadRequest key.
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    errors.Add(ErrorBadRequest, "cannot find Leave reasons live data.");
                }
            }
            catch (Exception ex)
            {
                // The status code, not the returned dictionary, tells the caller that an exception
                // happened here, because errors stays empty.
                LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                    "UGetLiveLeaveReasonsServices Error: " + GetInnerExceptionMessages(ex),
                    true);
                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetLiveLeaveReasonsServices Error: " + GetInnerExceptionMessages(ex);
            }
            finally
            {
                // Disposing here rather than with a using declaration keeps the controller alive
                // until after the catch has logged.
                valbedorController.Dispose();
            }

            return errors;
        }

        /// <summary>
        /// Follows the same response contract as the leave reason handler but reads no request
        /// parameters; the caller gets the single default super fund record as JSON.
        /// </summary>
        private Dictionary<string, string> GetCompanyDefaultSuperServices(SignalRMessage msg,
            DbListTable dblt)
        {
            var valbedorController = new CompanySuperController(GetValbedorDBContext(dblt));
            var errors = new Dictionary<string, string>();
            try
            {
                var tpsCompanyDefaultSuper = valbedorController.GetCompanyDefaultSuperFund();
                if (tpsCompanyDefaultSuper != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(tpsCompanyDefaultSuper);
                }
                else
                {
                    // A null fund is reported as BadRequest with an entry in errors, while an
                    // exception below yields InternalServerError with errors left empty.
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    errors.Add(ErrorBadRequest, "cannot find payroll company default super fund details.");
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                    "GetCompanyDefaultSuperServices Error: " + GetInnerExceptionMessages(ex),
                    true);
                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetCompanyDefaultSuperServices Error: " + GetInnerExceptionMessages(ex);
            }
            finally
            {
                valbedorController.Dispose();
            }

            return errors;
        }

        /// <summary>
        /// Same contract again; the serialized value is whatever GetPayrollDbCountry returns, and
        /// only null is treated as not found.
        /// </summary>
        private Dictionary<string, string> GetPayrollDatabaseCountryServices(SignalRMessage msg,
            DbListTable dblt)
        {
            var valbedorController = new PayrollDatabaseCountryController(GetValbedorDBContext(dblt));
            var errors = new Dictionary<string, string>();
            try
            {
                var country = valbedorController.GetPayrollDbCountry();
                if (country != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = JsonConvert.SerializeObject(country);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    errors.Add(ErrorBadRequest, "cannot find payroll database country.");
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                    "GetPayrollDatabaseCountryServices Error: " + GetInnerExceptionMessages(ex),
                    true);
                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetPayrollDatabaseCountryServices Error: " + GetInnerExceptionMessages(ex);
            }
            finally
            {
                valbedorController.Dispose();
            }

            return errors;
        }

        /// <summary>
        /// This posts the custom employee fields with the same rules as the leave reason post:
        /// Valbedor only, nothing sent when the list is empty, and errors logged rather than
        /// thrown.
        /// </summary>
        private void PostUserDefinedFieldToWebApi(DbListTable dblt)
        {
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                    var webApi = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                        "PostUserDefinedFieldToWebApi Server: " + dblt.DbServerName + " DB: " + dblt.DbName);
                    // The controller receives Constants.WebApiSource as its source. The using
                    // declaration disposes it when the enclosing if block ends, after the post has
                    // completed.
                    using var valbedorController = new StagedEmployeeController(GetValbedorDBContext(dblt), Constants.WebApiSource);
                    // The list is materialized once, so the emptiness check and the logged count
                    // do not query again.
                    var userDefinedFieldView = valbedorController.GetUserDefinedField().ToList();
                    if (userDefinedFieldView.Any())
                    {
                        //post to API
                        if (dblt.ExtraLogging)
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                "User defined field records to send " + userDefinedFieldView.Count() + " records",
                                true);
                        var response = webApi.PostUserDefinedFieldViewListHttpResponse(userDefinedFieldView);

                        if (response.IsSuccessStatusCode())
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Posted all user defined fields.",
                                    true);
                        }
                        else
                        {
                            //Showing the first 1000 chars so the event log can actually show the error message
                            var error = response.ErrorMessages;
                            // Uses the same truncation as the leave reason post: errors longer
                            // than 1000 characters keep their first 999.
                            LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                "PostUserDefinedFieldToWebApi failed.  Error: " +
                                (error.Length > 1000 ? error.Substring(0, 999) : error), true);
                        }
                    }
                    else if (dblt.ExtraLogging)
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info, "No user defined field in Valbedor", true);
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "PostUserDefinedFieldToWebApi Error: " + GetInnerExceptionMessages(ex),
                    true);
            }
        }

        /// <summary>
        /// This posts pay frequencies with the same rules: Valbedor only, nothing sent when the
        /// list is empty, and errors logged rather than thrown.
        /// </summary>
        private void PostPayFrequencyToWebApi(DbListTable dblt)
        {
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                    var webApi = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                        "PostPayFrequencyToWebApi Server: " + dblt.DbServerName + " DB: " + dblt.DbName);
                    // Pay frequencies are read through the same staged employee controller as the
                    // user defined fields, with the same source value.
                    using var valbedorController = new StagedEmployeeController(GetValbedorDBContext(dblt), Constants.WebApiSource);
                    var payFrequencyView = valbedorController.GetPayFrequency().ToList();
                    if (payFrequencyView.Any())
                    {
                        //post to API
                        if (dblt.ExtraLogging)
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                "pay frequency records to send " + payFrequencyView.Count() + " records",
                                true);
                        var response = webApi.PostPayFrequencyViewListHttpResponse(payFrequencyView);

                        if (response.IsSuccessStatusCode())
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Posted all pay frequencies.",
                                    true);
                        }
                        else
                        {
                            //Showing the first 1000 chars so the event log can actually show the error message
                            var error = response.ErrorMessages;
                            // A failed post is logged but not retried; the next call of this
                            // method sends the full list again.
                            LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                "PostPayFrequencyToWebApi failed.  Error: " +
                                (error.Length > 1000 ? error.Substring(0, 999) : error), true);
                        }
                    }
                    else if (dblt.ExtraLogging)
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info, "No valid pay frequency in Valbedor", true);
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "PostPayFrequencyToWebApi Error: " + GetInnerExceptionMessages(ex),
                    true);
            }
        }

        /// <summary>
        /// A failure anywhere in this method is logged by the outer catch, and the files not yet
        /// reached are left on the server for a later run.
        /// </summary>
        private void ImportXmlFromZalsaZoSftp(DbListTable dblt)
        {
            try
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Checking new XML files From ZalsaZo SFTP: " + dblt.SFTPUrl + " folder " + dblt.SFTPOutgoingFolder, true);

                // The key path is empty when SSHFileLocation is empty. Otherwise the location is
                // used twice, as folder and file name: a location of "key1" gives the config
                // folder name followed by "key1\key1".
                var sftpContext = new ZalsaZoSftpContext(dblt.SFTPUrl, dblt.SFTPUsername, dblt.SFTPPassword, dblt.SSHFileLocation == "" ? "" : _config.ClientServicesConfigFolderName + dblt.SSHFileLocation + "\\" + dblt.SSHFileLocation, dblt.SFTPIncomingFolder, dblt.SFTPOutgoingFolder, dblt.SFTPIncomingLeaveFolder, dblt.SFTPProxyUrl, dblt.SFTPProxyUsername, dblt.SFTPProxyPassword);

                var spc = new RalreNo.ZalsaZoConnect(sftpContext);
                // The inner try/finally makes sure the connection is disposed even when listing,
                // downloading or moving throws, before the outer catch logs the error.
                try
                {
                    // GetTempPath ends with a directory separator, so the local file name can be
                    // appended directly.
                    string localPath = Path.GetTempPath();
                    string processedFolder = dblt.SFTPOutgoingFolder;
                    // Each target folder gets a trailing slash first, so "/out" and "/out/" both
                    // become "/out/Processed/".
                    if (!processedFolder.EndsWith("/")) processedFolder = processedFolder + "/";
                    processedFolder = processedFolder + "Processed/";
                    string invalidXMLFolder = dblt.SFTPOutgoingFolder;
                    if (!invalidXMLFolder.EndsWith("/")) invalidXMLFolder = invalidXMLFolder + "/";
                    invalidXMLFolder = invalidXMLFolder + "InvalidXML/";
                    string errorLogFolder = dblt.SFTPOutgoingFolder;
                    if (!errorLogFolder.EndsWith("/")) errorLogFolder = errorLogFolder + "/";
                    errorLogFolder = errorLogFolder + "Errors/";

                    // Each entry is an array in which index 0 is used as the file name and index 1
                    // as the remote path to download and move.
                    var xmlList = spc.getNewXMLFilePathFromSFTP();
                    if (xmlList.Count > 0)
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info, xmlList.Count + " new XML found From ZalsaZo SFTP: " + dblt.SFTPUrl, true);
                        // The three folders are created only when there is something to process,
                        // and on every such run.
                        spc.createDir(processedFolder);
                        spc.createDir(invalidXMLFolder);
                        spc.createDir(errorLogFolder);
                        //download incoming files to local temp folder
                        foreach (string[] xmlfile in xmlList)
                        {
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Processing XML file: " + xmlfile[0] + "on ZalsaZo SFTP: " + dblt.SFTPUrl, true);
                            // The name gets a suffix of year-month-day_hour_minute_second with
                            // unpadded parts. Replace is case-sensitive, so only a lowercase
                            // ".xml" is stripped before the suffix and the new ".xml" are added.
                            string localFile = string.Format("{0}{1}_{2}-{3}-{4}_{5}_{6}_{7}.xml", localPath, xmlfile[0].Replace(".xml", string.Empty), DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                            string processedFile = string.Format("{0}{1}_{2}-{3}-{4}_{5}_{6}_{7}.xml", processedFolder, xmlfile[0].Replace(".xml", string.Empty), DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                            string invalidFile = string.Format("{0}{1}_{2}-{3}-{4}_{5}_{6}_{7}.xml", invalidXMLFolder, xmlfile[0].Replace(".xml", string.Empty), DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                            // The file must be downloaded before it is processed, because
                            // ProcessXmlFiles reads the local copy.
                            spc.getFile(xmlfile[1], localFile);
                            List<string> errorList = new List<string>();
                            // errorList is replaced by the out parameter, so the list created just
                            // above is only a placeholder.
                            if (ProcessXmlFiles(dblt, localFile, out errorList))
                            {
                                //move to processed folder
                                spc.moveFile(xmlfile[1], processedFile);
                            }
                            else
                            {
                                //move to invalidXML folder
                                spc.moveFile(xmlfile[1], invalidFile);
                            }
                            // The local copy is deleted only after the remote move; an exception
                            // earlier in the loop leaves it in the temp folder.
                            spc.removeLocalFile(localFile);
                            // A failed upload of the error log is swallowed, so it neither stops
                            // the remaining files nor reaches the outer catch.
                            try
                            {
                                if (errorList.Count > 0)
                                    UploadErrorToSftp(dblt, "ErrorLog_" + xmlfile[0].Replace(".xml", ".csv"), errorList, sftpContext, errorLogFolder);
                            }
                            catch { }
                        }
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Process completed for ZalsaZo SFTP: " + dblt.SFTPUrl, true);
                    }
                    else
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info, "No new XML found From ZalsaZo SFTP: " + dblt.SFTPUrl, true);
                    }
                }
                finally
                {
                    // Disposing the connection in finally releases it whether or not processing
                    // succeeded.
                    sftpContext = null;
                    spc.Dispose();
                    spc = null;
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "ImportXmlFromZalsaZoSFTP Error: " + GetInnerExceptionMessages(ex),
                    true);
            }
        }

        /// <summary>
        /// Returns true only when the file's import type is recognized and no imported row has an
        /// Error status. errorFile collects one "code,message" line per failed row, or a single
        /// line for an unhandled exception.
        /// </summary>
        public bool ProcessXmlFiles(DbListTable dblt, string filePath, out List<string> errorFile)
        {
            errorFile = new List<string>();
            var rtn = false;
            using var valbedorController = new XmlImportController(GetValbedorDBContext(dblt), 5);
            // The check lowercases the path and looks for ".xml" anywhere in it, so "a.XML" and
            // "a.xml.bak" both pass; any other path returns false with an empty errorFile.
            if (filePath.ToLower().Contains(".xml"))
            {
                try
                {
                    var XmlImportType = valbedorController.GetXmlImportType(filePath);
                    // An import type other than the two cases falls through without a match,
                    // leaving rtn false, errorFile empty and nothing logged.
                    switch (XmlImportType)
                    {
                        case "Employees":
                            var employeeUpdateView = valbedorController.ImportEmployeeFile(filePath);
                            // rtn starts true for a recognized file and only becomes false on an
                            // Error row; the loop keeps going so that every row is still logged.
                            rtn = true;
                            foreach (var item in employeeUpdateView)
                            {
                                var logType = MessageEnum.Info;
                                if (item.ChangeStatus == EChangeStatus.Error.ToString())
                                {
                                    rtn = false;
                                    logType = MessageEnum.Error;
                                    // Commas are stripped from the message so that each CSV line
                                    // keeps two columns: code E1 with "Bad, date" becomes "E1,Bad
                                    // date".
                                    errorFile.Add(item.EmpCode + "," + item.ErrorMessage.Replace(",", ""));
                                }

                                LogMessageToDBAndConfig(dblt, logType, $@"Employee: {item.EmpCode} Status = {item.ChangeStatus} {item.ErrorMessage}", true);
                            }
                            break;

                        case "EmployeeLeaveApplications":
                            var leaveApplicationStatusView = valbedorController.ImportLeaveApplicationFile(filePath);
                            rtn = true;
                            foreach (var item in leaveApplicationStatusView)
                            {
                                var logType = MessageEnum.Info;
                                if (item.ChangeStatus == EChangeStatus.Error.ToString())
                                {
                                    rtn = false;
                                    logType = MessageEnum.Error;
                                    // Leave rows are recorded in the same two-column form as
                                    // employee rows, so one error log format serves both import
                                    // types.
                                    errorFile.Add(item.EmpCode + "," + item.ErrorMessage.Replace(",", ""));
                                }

                                LogMessageToDBAndConfig(dblt, logType, $@"Leave: {item.EmpCode} Status = {item.ChangeStatus} {item.ErrorMessage}", true);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Only the outer exception message is recorded here. Lines already added for
                    // earlier rows stay in errorFile, so the uploaded log can hold both.
                    errorFile.Add("Unhandled XML error: " + ex.Message);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Error, "Unhandled XML error: " + ex.Message + " in file: " + filePath + "", true);
                    rtn = false;
                }
            }

            // A false return tells the SFTP import to move the source file to the InvalidXML
            // folder.
            return rtn;
        }
    }
}
