/*
 * Exports pay advice PDFs and leave balances from a payroll database to a ZalsaZo SFTP server,
 * uploads error lists as CSV files, and answers a paged employee transaction summary request
 * carried by a SignalR message. Both export methods act only for a Reader database whose
 * integration types include ZalsaZo, and both build the same SFTP context from the database row.
 * The pay advice export reads either eight years of history or everything from the stored last PDF
 * id, splits the PDFs into groups, and sends each group through UploadPDFToSftp as PDFs plus one
 * CSV index. It stores the highest exported id afterwards. The leave balance export sends one CSV
 * per accrual rule, records each sent balance, then moves the leave balance from-date setting
 * forward.
 */
using ClientServicesConfigLib;
using ClientServicesConfigLib.Repository;
using DorriRex;
using DorriRex.Config;
using DorriRex.Controllers;
using DorriRex.Utils;
using MicrosoftSignalR = Microsoft.AspNet.SignalR.Client;
using RalreNo;
using SignalR.Client;
using SignalRCore;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using WebApiViewModels.PayrollViewModels;
using WebUtils;
using Timer = System.Threading.Timer;

namespace EllaLor
{
    public partial class ClientServicesService : ServiceBase
    {
        #region ZalsaZo APIs

        /// <summary>
        /// For ZalsaZo Interface, upload PDF to SFTP
        /// </summary>
        /// <param name="dblt"></param>
        public void ExportPayAdviceToZalsaZoSftp(DbListTable dblt)
        {
            // The outer catch turns any exception into an error log and does not rethrow,
            // including the exception UploadPDFToSftp throws on a failed upload. The setting
            // update near the end is then never reached, so the last PDF id stays where it was.
            try
            {
                // Both gates must pass, or the method returns silently without logging.
                if (dblt.DbType == DbTypeEnum.Reader)
                {
                    if (dblt.IntegrationTypes.Contains(IntegrationTypeEnum.ZalsaZo.ToString()))
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Information,
                            "Export Pay Advice PDF to ZalsaZo SFTP: " + dblt.DbServerName + " DB: " + dblt.DbName, true);
                        // One context is shared by the settings controller here and by the PDF
                        // export controller created inside GetPdFfromId or GetInitialUploadPdFs.
                        ValbedorDbContext valbedorDbContext = GetValbedorDBContext(dblt);

                        var systemSettingsController = new SystemSettingsController(valbedorDbContext);
                        try
                        {
                            List<PDFExportView> pdfList;

                            // The SSH key path is empty when SSHFileLocation is an empty string.
                            // Otherwise it is the config folder name followed by the location, a
                            // backslash and the location again; for example, a location of key1
                            // becomes folder + "key1\key1".
                            var sftpContext = new ZalsaZoSftpContext(dblt.SFTPUrl, dblt.SFTPUsername, dblt.SFTPPassword,
                                dblt.SSHFileLocation == ""
                                    ? ""
                                    : _config.ClientServicesConfigFolderName + dblt.SSHFileLocation + "\\" + dblt.SSHFileLocation,
                                dblt.SFTPIncomingFolder, dblt.SFTPOutgoingFolder, dblt.SFTPIncomingLeaveFolder,
                                dblt.SFTPProxyUrl, dblt.SFTPProxyUsername, dblt.SFTPProxyPassword);

                            // A stored value of 0 is treated as the first run, which switches to
                            // the eight-year historical load instead of the incremental one.
                            var lastPdfId = systemSettingsController.GetLastProcessPdfId();

                            if (lastPdfId == 0)
                            {
                                // The first load needs the ucEEZalsaZoID column on the employee
                                // table; without it the run stops before anything is read or
                                // uploaded.
                                if (!systemSettingsController.IsColumnAvailableInTable(EmployeeTableName, "ucEEZalsaZoID"))
                                {
                                    LogMessageToDBAndConfig(dblt, MessageEnum.Error, "ExportPayAdvice Error: User defined field of ucEEZalsaZoID missing.", true);
                                    return;
                                }

                                LogMessageToDBAndConfig(dblt, MessageEnum.Information,
                                    "Getting PDFs from last 8 years for exporting to SFTP for the FIRST time on SERVER: " +
                                    dblt.DbServerName + " DB: " + dblt.DbName, true);
                                // The first-run list comes from the period end dates of the last
                                // eight years rather than from an id.
                                pdfList = GetInitialUploadPdFs(valbedorDbContext);
                            }
                            else
                            {
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information,
                                    $"Getting PDFs for exporting to SFTP from ID: {lastPdfId} on SERVER: {dblt.DbServerName} DB: {dblt.DbName}",
                                    true);

                                // Incremental runs start from the id saved at the end of the
                                // previous successful run.
                                pdfList = GetPdFfromId(valbedorDbContext, lastPdfId);
                            }

                            var pdfListCount = pdfList.Count;

                            if (pdfListCount > 0)
                            {
                                // Groups are built by pairing every distinct period (in ascending
                                // order) with every distinct advice number and keeping pairs that
                                // have PDFs. For example, periods {3,5} and advice numbers {1,2}
                                // give four candidate pairs; if period 5 has no advice 1, three
                                // groups remain, and each becomes one CSV upload.
                                var periodIds = pdfList.Select(p => p.PeriodID).Distinct().OrderBy(p => p);
                                var advNumbers = pdfList.Select(p => p.AdviceNumber).Distinct();
                                var csvs = periodIds.SelectMany(periodId => advNumbers, (periodId, advNumber) => new { pdfByPeriod = pdfList.Where(p => p.PeriodID == periodId), AdviceNumber = advNumber })
                                    .Select(d => d.pdfByPeriod.Where(p => p.AdviceNumber == d.AdviceNumber)).Where(p => p.Any());

                                // csvs is a lazy query that is enumerated here and again by both
                                // loops below. pdfList is not changed in between, so every pass
                                // yields the same groups in the same order, and numberOfCsv lines
                                // up with totalCsvs.
                                var totalCsvs = csvs.Count();

                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, $"Uploading total {pdfListCount} PDF's to folder {dblt.SFTPIncomingFolder} which are contained in {totalCsvs} CSV files.", true);

                                // Validation pass runs over every group before any upload, so a
                                // single missing ZalsaZoId stops the whole run with nothing
                                // sent and the last PDF id left unchanged.
                                foreach (var csv in csvs)
                                {
                                    if (csv.Any())
                                    {
                                        if (csv.Select(x => x.ZalsaZoId).Any(s => s == null))
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Error, "All employees should have ZalsaZoId. The process of uploading Pay Advice is abandoned.", true);
                                            return;
                                        }
                                    }
                                }


                                // This is a 1-based group counter used only in the progress
                                // messages that UploadPDFToSftp logs.
                                int numberOfCsv = 0;
                                foreach (var csv in csvs)
                                {
                                    if (csv.Any())
                                    {
                                        numberOfCsv++;

                                        // Each group is materialised and uploaded in turn. If a
                                        // later group fails, the groups already sent stay on the
                                        // server while the stored id is not advanced.
                                        UploadPDFToSftp(dblt, csv.ToList(), sftpContext, dblt.SFTPIncomingFolder, numberOfCsv, totalCsvs);
                                    }
                                }

                                // The highest idZalsaZoPDFExport across the whole run is saved as
                                // text; for example, ids 101 to 140 store "140" for the next run's
                                // GetPdFfromId.
                                systemSettingsController.updatePayrollSystemSettingValue(systemSettingsController.zalsaZoPayAdviceIdSettingName, pdfList.Max(i => i.idZalsaZoPDFExport).ToString());
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Update the last PDF id.", true);
                            }
                            else
                            {
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "No new PDF available for the export.", true);
                            }
                        }
                        finally
                        {
                            // Disposal sits in finally so the controller is released on the early
                            // returns and on exceptions as well.
                            systemSettingsController.Dispose();
                            systemSettingsController = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // GetInnerExceptionMessages is used so that nested causes appear in the logged
                // text.
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "ExportPayAdvice process is abandoned with error: " + GetInnerExceptionMessages(ex), true);
            }
        }

        /// <summary>
        /// Get list of pay slip pdfs from PdfId to be uploaded to zalsazo repository
        /// </summary>
        /// <param name="valbedorDbContext"></param>
        /// <param name="lastPdfId"></param>
        /// <returns></returns>
        public List<PDFExportView> GetPdFfromId(ValbedorDbContext valbedorDbContext, int lastPdfId)
        {
            // The result is built in two steps: attachment records are read from the given id,
            // then they are turned into export views with the pay advice summary fields the upload
            // needs.
            var pdfExportController = new PDFExportController(valbedorDbContext);

            try
            {
                var attachmentViews = pdfExportController.getPDFFromId(lastPdfId);

                return pdfExportController.getPayAdvicesSummaryForPDFs(attachmentViews);
            }
            finally
            {
                // The controller is disposed whether the lookup succeeds or throws; exceptions
                // still reach the caller.
                pdfExportController.Dispose();
                pdfExportController = null;
            }
        }

        /// <summary>
        /// Uploads one group. Each PDF is decrypted to the temp folder, uploaded as
        /// EmpCode_FileName, its local copy is removed, and a row is added to a timestamped CSV
        /// index. The CSV itself is uploaded last. Any failed upload throws, so the caller stops
        /// before saving progress.
        /// </summary>
        public void UploadPDFToSftp(DbListTable dblt, List<PDFExportView> payslips, ZalsaZoSftpContext sftpContext, String remotePath, int numberOfCsv, int totalCsvs)
        {
            ZalsaZoConnect sftp = new ZalsaZoConnect(sftpContext);
            var payAdvController = new PayAdviceController();

            try
            {
                // A trailing slash is ensured because remote names are formed by plain
                // concatenation; "/in" becomes "/in/".
                if (!remotePath.EndsWith("/"))
                {
                    remotePath = remotePath + "/";
                }

                // The timestamp holds the year, abbreviated month name, day, and time down to
                // tenths of a second. It names both the local CSV and the remote CSV.
                string tempFileDate = $"{DateTime.Now.ToString("yyyyMMMdd_HHmmss_f")}.csv";

                // CreateDirectory returns the existing folder when it is already there. The folder
                // is upLoadCSV under the path that Path.GetDirectoryName gives for the config
                // folder name.
                DirectoryInfo di = Directory.CreateDirectory(string.Format("{0}\\upLoadCSV",
                                                            Path.GetDirectoryName(_config.ClientServicesConfigFolderName)));

                string csvFile = di.FullName + @"\" + tempFileDate;
                string remoteFile = remotePath + tempFileDate;


                // The six placeholders follow the header order: EmpCode, ZalsaZoID, Filename,
                // PayDate, GrossPay, FileType.
                string formatCSV = "{0},{1},{2},{3},{4},{5}";

                // Decrypted PDFs are written to the system temp folder, and pdfFile below is built
                // from that same folder and file name.
                var tempFilePath = Path.GetTempPath();
                int counterCsv = 0;
                using (var textFile = File.CreateText(csvFile))
                {
                    textFile.WriteLine("EmpCode,ZalsaZoID,Filename,PayDate,GrossPay,FileType");

                    foreach (var payslip in payslips)
                    {
                        payAdvController.DecryptPdf(payslip.PDFContents, tempFilePath, payslip.FileName);

                        var pdfFile = tempFilePath + payslip.FileName;

                        // The remote PDF name is prefixed with the employee code, and the CSV
                        // Filename column uses the same prefixed name.
                        var uploadPdfResult = sftp.uploadFile(pdfFile, remotePath + payslip.EmpCode + "_" + payslip.FileName);

                        if (uploadPdfResult.IsSuccess)
                        {
                            // The decrypted local copy is deleted only after a successful upload;
                            // on failure it stays in the temp folder and the exception ends the
                            // group.
                            sftp.removeLocalFile(pdfFile);
                        }
                        else
                        {
                            throw new Exception("Upload PDF to SFTP failed, filename is: " + payslip.EmpCode + "_" + payslip.FileName);
                        }

                        // The row is written only after its PDF has uploaded, so the index lists
                        // uploaded files only. PeriodEnd and GrossPay are formatted with the
                        // current culture.
                        textFile.WriteLine(string.Format(formatCSV,
                            payslip.EmpCode,
                            payslip.ZalsaZoId.ToString(),
                            payslip.EmpCode + "_" + payslip.FileName,
                            payslip.PeriodEnd.ToString("yyyy-MMM-dd"),
                            payslip.GrossPay.ToString(),
                            payslip.FileType));

                        counterCsv++;

                        // Progress is logged every 25 payslips; a group of 60 logs at 25 and 50,
                        // followed by the completion message.
                        if (counterCsv % 25 == 0)
                        {
                            LogMessageToDBAndConfig(dblt, MessageEnum.Information, $"Uploaded file {numberOfCsv} of {totalCsvs}, payslips {counterCsv} of {payslips.Count}.", true);
                        }
                    }

                    LogMessageToDBAndConfig(dblt, MessageEnum.Information, $"Completed uploading file {numberOfCsv} of {totalCsvs}, payslips {counterCsv} of {payslips.Count}.", true);
                }

                // The CSV is uploaded after the using block has closed the writer, so all rows are
                // flushed to disk first.
                var pdfMappingCsvResult = sftp.uploadFile(csvFile, remoteFile);

                if (!pdfMappingCsvResult.IsSuccess)
                {
                    // A failed index upload is logged and thrown like a failed PDF upload, so the
                    // caller keeps the last PDF id and the next run sends the group again.
                    LogMessageToDBAndConfig(dblt, MessageEnum.Error, "Attempted/Failed to upload PDF CSV Mapping file to remote path: " + remoteFile, true);
                    throw new Exception("Upload PDF CSV Mapping file to SFTP failed, filename is: " + remoteFile);
                }
            }
            finally
            {
                // The SFTP connection and the decrypting controller are released on both success
                // and failure.
                sftp.Dispose();
                sftp = null;

                payAdvController.Dispose();
                payAdvController = null;
            }
        }

        /// <summary>
        /// For ZalsaZo Interface, Upload error to SFTP
        /// </summary>
        /// <param name="dblt"></param>
        public void UploadErrorToSftp(DbListTable dblt, String filename, List<String> errorList, ZalsaZoSftpContext sftpContext, String remotePath)
        {
            // Writes the error list into a CSV with nine quoted columns and uploads it to
            // remotePath under the given file name.
            ZalsaZoConnect sftp = new ZalsaZoConnect(sftpContext);

            try
            {
                // The inner finally releases the connection. The outer empty catch drops any
                // exception, including local file errors, so callers get no signal, and a failed
                // upload shows up only as a log entry.
                try
                {
                    if (!remotePath.EndsWith("/"))
                    {
                        remotePath = remotePath + "/";
                    }

                    DirectoryInfo di = Directory.CreateDirectory(string.Format("{0}\\upLoadCSV",
                                                    Path.GetDirectoryName(_config.ClientServicesConfigFolderName)));

                    string csvFile = di.FullName + @"\" + filename;
                    string remoteFile = remotePath + filename;

                    using (var textFile = File.CreateText(csvFile))
                    {
                        textFile.WriteLine("Element_Name,Error_Code,Error_Message,Error_Type,Field_Name,Integration_Id,Severity_Level,Team_Member,Validation_Date");
                        // One timestamp is taken so that every row carries the same
                        // Validation_Date.
                        DateTime today = DateTime.Now;
                        foreach (String errorMessage in errorList)
                        {
                            // Each message fills Error_Message with double quotes removed, so it
                            // cannot close its own quoting. Team_Member gets 0, Validation_Date
                            // gets yyyyMMdd, and the other columns are empty quoted strings.
                            textFile.WriteLine("\"\",\"\",\"" + errorMessage.Replace("\"", "") + "\",\"\",\"\",\"\",\"\",0,\"" + today.ToString("yyyyMMdd") + "\"");
                        }
                    }

                    // The remote name is remotePath with a trailing slash plus the same file name
                    // as the local CSV.
                    var csvResult = sftp.uploadFile(csvFile, remoteFile);
                    if (!csvResult.IsSuccess)
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Error, $"Attemped/Failed to upload Error CSV file to remote path: {remoteFile}", true);
                    }
                }
                finally
                {
                    sftp.Dispose();
                    sftp = null;
                }
            }
            catch
            {
            }
        }

        #endregion
        
        /// <summary>
        /// Initial upload of PDFs to SFTP is for historical data which are less than or equal to 8 years old
        /// </summary>
        /// <param name="valbedorDbContext"></param>
        /// <returns></returns>
        public List<PDFExportView> GetInitialUploadPdFs(ValbedorDbContext valbedorDbContext)
        {
            // Summaries from every period are gathered first, and attachments are then fetched in
            // a single call for the whole set.
            var payAdviceSummaries = new List<PayAdviceSummaryWithZalsaZoIdView>();

            var pdfExportController = new PDFExportController(valbedorDbContext);

            List<PDFExportView> attachmentViews = null;

            try
            {
                // The cutoff is eight years before the current local time, so the history covered
                // moves with the run date.
                var periodEndDates = pdfExportController.getPeriodEndDates(DateTime.Now.AddYears(-8));

                foreach (var periodEnd in periodEndDates)
                {
                    var payAdviceSummariesByPeriod = pdfExportController.getPayAdviceSummaries(periodEnd.idPeriodEndDates);
                    // Periods without summaries add nothing to the list.
                    if (payAdviceSummariesByPeriod.Count > 0)
                    {
                        payAdviceSummaries.AddRange(payAdviceSummariesByPeriod);
                    }
                }

                attachmentViews = pdfExportController.getAttachmentsForPayAdvicesSummaries(payAdviceSummaries);
            }
            finally
            {
                pdfExportController.Dispose();
                pdfExportController = null;
            }

            // An exception from the controller propagates after disposal, so this line is reached
            // only after attachmentViews has been assigned.
            return attachmentViews;
        }

        /// <summary>
        /// Reads optional paging and filter parameters from the message and writes the serialized
        /// result and an HTTP status back onto it. The returned dictionary holds an entry only for
        /// the not-found case; on exceptions it is returned empty, with the error placed on
        /// msg.InternalError.
        /// </summary>
        public Dictionary<string, string> GetEmployeeTransactionSummary(SignalRMessage msg, DbListTable dblt)
        {
            Dictionary<string, string> errors = new Dictionary<string, string>();
            EmployeeController ec = new EmployeeController(GetValbedorDBContext(dblt));
            try
            {
                string empCode = null;
                // When no employee code is sent, empCode stays null and is passed through that
                // way.
                if (msg.RequestParams.ContainsKey(ParamEmpCode))
                {
                    empCode = msg.RequestParams[ParamEmpCode].ToString(CultureInfo.InvariantCulture);
                }

                // Both dates default to 1753-01-01 when their key is absent. If a key is present
                // but does not parse, TryParse sets the value to DateTime.MinValue instead of this
                // default. Parsing uses the current culture.
                var periodEndDateFrom = DateTime.Parse("1753-01-01");
                if (msg.RequestParams.ContainsKey("periodEndDateFrom"))
                {                    
                    DateTime.TryParse(msg.RequestParams["periodEndDateFrom"], out periodEndDateFrom);
                }

                DateTime periodEndDateTo = DateTime.Parse("1753-01-01");
                if (msg.RequestParams.ContainsKey("periodEndDateTo"))
                {
                    DateTime.TryParse(msg.RequestParams["periodEndDateTo"], out periodEndDateTo);
                }

                bool includeTerminated = false;
                if (msg.RequestParams.ContainsKey("includeTerminated"))
                {
                    // This accepts "true" or "false" in any letter case; any other text gives
                    // false.
                    bool.TryParse(msg.RequestParams["includeTerminated"], out includeTerminated);
                }

                int page = 1;
                if (msg.RequestParams.ContainsKey("page"))
                {
                    // An unparseable page or pageSize becomes 0, not the defaults of 1 and 10,
                    // because TryParse writes 0 on failure.
                    int.TryParse(msg.RequestParams["page"], out page);
                }

                int pageSize = 10;
                if (msg.RequestParams.ContainsKey("pageSize"))
                {
                    int.TryParse(msg.RequestParams["pageSize"], out pageSize);
                }

                var result = ec.GetEmployeeTransSummary(periodEndDateFrom, periodEndDateTo, includeTerminated, empCode, page, pageSize);

                msg.Response = Newtonsoft.Json.JsonConvert.SerializeObject(result);

                // A null result still leaves Response set to the serialized null, but the status
                // becomes BadRequest and an error entry is added.
                if (result != null)
                {
                    msg.ResponseStatusCode = HttpStatusCode.OK;
                    msg.Response = Newtonsoft.Json.JsonConvert.SerializeObject(result);
                }
                else
                {
                    msg.ResponseStatusCode = HttpStatusCode.BadRequest;
                    errors.Add(ErrorBadRequest, "cannot find Employee transaction summary data.");
                }
            }
            catch (Exception e)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "GetEmployeeTransactionSummary Error: " + GetInnerExceptionMessages(e), true);
                msg.ResponseStatusCode = HttpStatusCode.InternalServerError;
                msg.InternalError = "GetEmployeeTransactionSummary Error: " + GetInnerExceptionMessages(e);
            }
            finally
            {
                // The employee controller is disposed on every path, including after a caught
                // exception.
                ec.Dispose();
            }

            return errors;
        }

        public void ExportLeaveBalancesToZalsaZoSftp(DbListTable dblt)
        {
            try
            {
                if (dblt.DbType == DbTypeEnum.Reader)
                {
                    if (dblt.IntegrationTypes.Contains(IntegrationTypeEnum.ZalsaZo.ToString()))
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Export leave balances: SFTP=" + dblt.DbServerName + " DB=" + dblt.DbName, true);
                        ValbedorDbContext valbedorDbContext = GetValbedorDBContext(dblt);

                        var systemSettingsController = new SystemSettingsController(valbedorDbContext);
                        // The SSH key path follows the same rule as in the pay advice export:
                        // empty when SSHFileLocation is "", otherwise folder + location + "\" +
                        // location.
                        var sftpContext = new ZalsaZoSftpContext(dblt.SFTPUrl, dblt.SFTPUsername, dblt.SFTPPassword,
                            dblt.SSHFileLocation == ""
                                ? ""
                                : _config.ClientServicesConfigFolderName + dblt.SSHFileLocation + "\\" + dblt.SSHFileLocation,
                            dblt.SFTPIncomingFolder, dblt.SFTPOutgoingFolder, dblt.SFTPIncomingLeaveFolder,
                            dblt.SFTPProxyUrl, dblt.SFTPProxyUsername, dblt.SFTPProxyPassword);


                        var leaveBalanceExportController = new LeaveBalanceExportController(valbedorDbContext);

                        try
                        {
                            var list = leaveBalanceExportController.GetLeaveBalanceExportList(DateTime.Now, false, true);

                            var accrualRuleName = "";

                            if (list.Count > 0)
                            {
                                LeaveBalanceExportView lastLBExport;

                                // One CSV is sent per distinct accrual rule. Rules whose extracted
                                // name is empty are skipped entirely, so their balances are
                                // neither uploaded nor recorded.
                                foreach (var accrualRule in list.Select(l => l.AbsenceAccrualRule).Distinct().ToList())
                                {
                                    accrualRuleName = DorriRex.Utils.Helper.ExtractLeaveAccrualRuleName(accrualRule);

                                    if (accrualRuleName != "")
                                    {
                                        // Each balance is copied with the rule replaced by its
                                        // extracted name. Only rows whose effective date is today
                                        // or earlier are kept, so future-dated balances are not
                                        // sent in this run.
                                        var sendLateEmployeeBalances = 
                                            list.Where(l => l.AbsenceAccrualRule == accrualRule).Distinct()
                                                .Select(l => new LeaveBalanceExportView
                                                {
                                                    AbsenceAccrualRule = accrualRuleName,
                                                    AccrualAmount = l.AccrualAmount,
                                                    CarryOverAmount = l.CarryOverAmount,
                                                    EffectiveDate = l.EffectiveDate,
                                                    EmpCode = l.EmpCode,
                                                    idLeaveBalanceExport = l.idLeaveBalanceExport,
                                                    LeaveCode = l.LeaveCode,
                                                    LeaveType = l.LeaveType,
                                                    ZalsaZoId = l.ZalsaZoId,
                                                    TimeInLieuAmount = l.TimeInLieuAmount,
                                                    EmployeeId = l.EmployeeId,
                                                    LeaveTypeId= l.LeaveTypeId,
                                                    LeaveClassId = l.LeaveClassId,
                                                    ExternalAppLeavePickedUpId = l.ExternalAppLeavePickedUpId
                                                }).ToList()
                                                .Where(l => DateTime.Now.Date >= l.EffectiveDate.Date)
                                                .ToList();

                                        if (sendLateEmployeeBalances.Count > 0)
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Export leave balances for " + accrualRule + ": " + sendLateEmployeeBalances.Count.ToString() + " leave balances to be exported to " + dblt.SFTPIncomingLeaveFolder, true);

                                            // The file name is the extracted rule name followed by
                                            // the same timestamp pattern used for the pay advice
                                            // CSVs.
                                            var leaveBalanceFileName = $"{accrualRuleName}_{DateTime.Now.ToString("yyyyMMMdd_HHmmss_f")}.csv";

                                            // The leave folder is used when it is set; an empty or
                                            // null value falls back to the incoming PDF folder.
                                            // Balances are recorded as exported only when the
                                            // upload reports success.
                                            if (UploadLeaveBalancesToSftp(dblt, sendLateEmployeeBalances, sftpContext, string.IsNullOrEmpty(dblt.SFTPIncomingLeaveFolder)?dblt.SFTPIncomingFolder:dblt.SFTPIncomingLeaveFolder, leaveBalanceFileName))
                                            {
                                                foreach (var employeeBalance in sendLateEmployeeBalances)
                                                {
                                                    // Each record is tracked in its own try, so a failed
                                                    // insert is logged and the remaining balances are
                                                    // still recorded.
                                                    try
                                                    {
                                                        leaveBalanceExportController.InsertNewLeaveBalancesExported(employeeBalance.EmployeeId, employeeBalance.LeaveTypeId, employeeBalance.LeaveClassId, employeeBalance.EffectiveDate, employeeBalance.ExternalAppLeavePickedUpId);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        LogMessageToDBAndConfig(dblt, MessageEnum.Error, "Leave Balance tracking failed for EmpCode " + employeeBalance.EmpCode + " leave type: " + employeeBalance.LeaveType + ". Error: " + e.Message, true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                //update leave balance from date for trigger to pickup those have leave balance effective date > this fromdate
                                lastLBExport = list.OrderByDescending(l => l.EffectiveDate).First();

                                // The latest effective date is taken from the whole list, which
                                // includes skipped rules and future-dated rows that were not sent.
                                if (lastLBExport != null)
                                {
                                    systemSettingsController.SetLeaveBalanceFromDate(lastLBExport.EffectiveDate);
                                }

                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Export leave balances finished.", true);
                            }
                            else
                            {
                                LogMessageToDBAndConfig(dblt, MessageEnum.Information, "Export leave balances: No new leave balances available for export.", true);
                            }
                        }
                        finally
                        {
                            // Both controllers are disposed in finally, so they are released even
                            // when an upload or a setting update throws.
                            systemSettingsController.Dispose();
                            systemSettingsController = null;
                            sftpContext = null;
                            leaveBalanceExportController.Dispose();
                            leaveBalanceExportController = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from any step are logged and not rethrown, so a failure in one rule's
                // export ends the remaining rules and the from-date update for this run.
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "Export LeaveBalance to SFTP Error : " + GetInnerExceptionMessages(ex), true);
            }
        }
    }
}
