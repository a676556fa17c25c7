/*
 * Copies pending records between a web API and a Valbedor payroll database, and reports local data
 * back to that API. For leave applications, MIF data and annualised salary imports, each routine
 * fetches Received rows through a WebApiConnect, passes them to a database controller, and posts
 * the resulting status views back. The other two routines send service version details and lookup
 * lists from the database to the API. Every routine does nothing unless the table's DbType is
 * Valbedor, and it logs errors through LogMessageToDBAndConfig instead of throwing them. Each
 * routine disposes its controllers in a finally block.
 */
using ClientServicesConfigLib;
using DorriRex.Controllers;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignalRClientLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using EvlaVo.Clients;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using WebAPIConnectLib;
using WebAPIConnectLib.Clients;
using WebUtils.Utils;
using System.Net.Http;
using EChangeStatus = WebApiViewModels.Utils.EmployeeEnums.EChangeStatus;
using DorriRex;

namespace EllaLor
{
    public partial class ClientServicesService : ServiceBase
    {
        /// <summary>
        /// Leave applications are fetched from the API, and each one is posted to the database
        /// controller by itself. The first returned status view is posted back to the API, and the
        /// record is then read again so its status can be logged. When DbType is not Valbedor,
        /// nothing happens and nothing is logged.
        /// </summary>
        private void GetLeaveAppToFinaliseLeaveApplicationTable(DbListTable dblt)
        {
            if (dblt.DbType == DbTypeEnum.Valbedor)
            {
                // The controller is created before the try so that the finally block can always
                // dispose it, even if the fetch fails.
                LeaveApplicationController cont = new LeaveApplicationController(GetValbedorDBContext(dblt), Constants.WebApiSource, false);
                try
                {
                    List<LeaveApplicationView> leaveApplicationList = new List<LeaveApplicationView>();

                    WebApiConnect wac = GetWebApiConnect(dblt);
                    // The shared _checkEmpById flag picks the path. When it is set, the fetch is
                    // incremental: it starts after the highest local API leave id and also takes
                    // back any gaps. When it is clear, every Received application is fetched.
                    if (_checkEmpById)
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info, $"GetLeaveAppToFinaliseLeaveApplicationTable Server: {dblt.DbServerName} DB: {dblt.DbName}", false);
                        if (dblt.ExtraLogging)
                        {
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Checking by ID too this time.");
                        }
                        int maxApiLeaveId = cont.GetMaxApiLeaveId();
                        // PurgeInterval comes from appSettings and defaults to "14". A value that
                        // is not numeric makes Convert.ToInt32 throw, and the outer catch logs it.
                        // With the default, 28 is passed as the lookback.
                        var pi = Convert.ToInt32(ConfigurationManager.AppSettings["PurgeInterval"] ?? "14");
                        var minLeaveApplicationIdBeforePurge = wac.GetMinLeaveApplicationIdBeforePurge(pi * 2);
                        // The local gaps in API leave ids, counted from the API's minimum id
                        // before purge, are sent along with the range so that rows skipped earlier
                        // are asked for again.
                        var missingIds = cont.GetMissingApiLeaveIds(minLeaveApplicationIdBeforePurge);

                        if (maxApiLeaveId < 0)  // First time running
                        {
                            leaveApplicationList = wac.GetLeaveApplicationByStatus(EChangeStatus.Received.ToString())?.ToList();
                        }
                        else
                        {
                            // For example, if the highest local id is 120, the request asks for
                            // Received applications from id 121 up, plus the listed missing ids.
                            leaveApplicationList = wac.GetLeaveApplicationByIdsAndChangeStatus(maxApiLeaveId + 1, EChangeStatus.Received.ToString(), missingIds)?.ToList();
                        }
                    }
                    else
                    {
                        leaveApplicationList = wac.GetLeaveApplicationByStatus(EChangeStatus.Received.ToString())?.ToList();
                    }

                    // The list can be null when the API returns null, because the ?.ToList() then
                    // yields null. This branch treats null the same as an empty result.
                    if (leaveApplicationList != null && leaveApplicationList.Any())
                    {
                        if (dblt.ExtraLogging)
                        {
                            LogMessageToDBAndConfig(dblt,
                                MessageEnum.Info, $"Returned {leaveApplicationList.Count().ToString()} rows", true);
                        }

                        foreach (var leaveApplication in leaveApplicationList)
                        {
                            // Wrapping the application in a one-element list gives each
                            // application its own call and its own status view. One failing row
                            // therefore does not hide the results of the others.
                            List<LeaveApplicationView> list = new List<LeaveApplicationView>() { leaveApplication };
                            var leaveApplicationUpdateViews = cont.PostLeaveApplicationRequests(list);

                            // The cast reuses the result if it is already a list, so the sequence
                            // is not enumerated twice.
                            var viewList = leaveApplicationUpdateViews as IList<LeaveApplicationStatusUpdateView> ??
                                           leaveApplicationUpdateViews.ToList();
                            if (viewList.Any())
                            {
                                // Only the first status view is used. Because one application went
                                // in, one view is expected back.
                                var statusView = viewList[0];
                                if (!string.IsNullOrEmpty(statusView.ErrorMessage))
                                {
                                    LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                        $"Leave application table stsview response: {statusView.ChangeStatus}. ErrorMessage: {statusView.ErrorMessage}");
                                }
                                else
                                {
                                    if (dblt.ExtraLogging)
                                    {
                                        LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                            $"Leave application table stsview response: {statusView.ChangeStatus}");
                                    }
                                }

                                if (!string.IsNullOrEmpty(statusView.ErrorMessage)
                                    && statusView.ChangeStatus ==EChangeStatus.Failed.ToString())
                                {
                                    LogMessageToDBAndConfig(dblt, MessageEnum.Error, "Stopped processing due to errors.");
                                }

                                // Send responses back to Web API
                                WebApiResponse wr = wac.PostLeaveApplicationStatusUpdate(statusView);
                                // On success the record is fetched again only to log its current
                                // ChangeStatus when extra logging is on. A null LeaveApplicationId
                                // becomes 0 through GetValueOrDefault.
                                if (wr.IsSuccessStatusCode())
                                {
                                    LogMessageToDBAndConfig(dblt, MessageEnum.Info, $"Posted Status Update for LeaveApplicationId {leaveApplication.LeaveApplicationId}");

                                    LeaveApplicationView riv = wac.GetLeaveApplicationById(leaveApplication.LeaveApplicationId.GetValueOrDefault());

                                    if (dblt.ExtraLogging)
                                    {
                                        LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                            $"GetLeaveApplicationById status {riv.ChangeStatus}");
                                    }
                                }
                                else
                                {
                                    string err = wr.ErrorMessages;
                                    // Error text longer than 1000 characters is cut to its first
                                    // 999 characters before it is logged.
                                    LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                        $"GetLeaveApplicationById failed for {leaveApplication.LeaveApplicationId.ToString()}.  Error: {(err.Length > 1000 ? err.Substring(0, 999) : err)}");
                                }
                            }
                            else
                            {
                                if (dblt.ExtraLogging)
                                {
                                    LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                        $"LeaveApplication PostLeaveApplicationStatusUpdate returned no status changes for id: {leaveApplication.ApiLeavePlanningId.ToString()}");
                                }
                            }
                        }
                    }
                    else
                    {
                        if (dblt.ExtraLogging)
                        {
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info, $"Returned no rows", false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception anywhere in the fetch or the loop ends this run for all
                    // remaining applications. It is logged with its inner messages and not
                    // rethrown.
                    LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                        $"GetLeaveApplicationToFinaliseLeaveApplicationTable Error: {GetInnerExceptionMessages(ex)}");
                }
                finally
                {
                    // The controller is disposed on every path, including the early exits caused
                    // by errors.
                    cont.Dispose();
                    cont = null;
                }
            }
        }
        
        /// <summary>
        /// Annualised salary import headers are fetched from the API in pages of 30, starting after
        /// the highest local API header id. Every page is handed to the database controller, and
        /// the status views it returns are collected. The collected views are then posted back to
        /// the API in batches of 30. Nothing runs unless the Valbedor header table has the
        /// iAPIAnnualisedSalImportHeaderID column.
        /// </summary>
        private void GetAnnualisedSalImportSourceIntoTable(DbListTable dblt)
        {
            if (dblt.DbType == DbTypeEnum.Valbedor)
            {
                AnnualisedSalaryController as_cont = new AnnualisedSalaryController(GetValbedorDBContext(dblt));
                SystemSettingsController sys_cont = new SystemSettingsController(GetValbedorDBContext(dblt));
                try
                {
                    // When the column is missing, the method returns without logging anything. The
                    // finally block still disposes both controllers.
                    if (!sys_cont.IsColumnAvailableInTable("_iptblAnnualisedSalImportHeader", "iAPIAnnualisedSalImportHeaderID"))
                    {
                        return;
                    }

                    WebApiConnect wac = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Info, $"GetAnnualisedSalImportSourceIntoTable Server: {dblt.DbServerName} DB: {dblt.DbName}", false);
                    if (dblt.ExtraLogging)
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                            "Checking maximum APIAnnualisedSalImportHeaderID", false);
                    }
                    var maxAPIAnnualisedSalImportHeaderID = as_cont.GetMaxAPIAnnualisedSalImportHeaderID();
                    if (dblt.ExtraLogging)
                    {
                        LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                            "Getting GetAnnualisedSalImportHeasderByMaxIdAndChangeStatus", false);
                    }

                    PagedObjectForDeserialize<AnnualisedSalImportHeaderView> pagedResult;
                    // pageNum is incremented after it is used, so the first request asks for page
                    // 1.
                    int pageNum = 1;

                    var statusUpdateList = new List<AnnualisedSalImportHeaderStatusUpdateView>();
                    do
                    {
                        pagedResult = wac.GetAnnualisedSalImportHeasderByMaxIdAndChangeStatus(
                            maxAPIAnnualisedSalImportHeaderID+1,
                            EChangeStatus.Received.ToString(),
                            pageNum++,
                            30);
                        // When the API reports no items at all, the method returns before any
                        // status is posted back.
                        if (pagedResult?.PageInfo.TotalCount == 0)
                        {
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                $"No new AnnualisedSalImportSource", false);
                            return;
                        }


                        statusUpdateList.AddRange(
                            as_cont.PostAnnualisedSalaryRequests(pagedResult.Items));
                    } while (pagedResult?.PageInfo.TotalPages != pagedResult?.PageInfo.Page);

                    // Each update is numbered by its position, and integer division by 30 groups
                    // the numbers. With 65 updates, the groups hold items 0 to 29, 30 to 59 and 60
                    // to 64, which gives batches of 30, 30 and 5.
                    var groupedResults = statusUpdateList.Select((item, inx) => new { item, inx })
                        .GroupBy(x => x.inx / 30)
                        .Select(x=>x.Select(y=>y.item));

                    foreach (var groupBatch in groupedResults)
                    {
                
                        var response =  wac.PostAnnualisedSalImportHeaderStatusUpdate(groupBatch);
                        // A failed batch is logged at Info level with the API's error messages,
                        // and the next batch is still posted.
                        if (!response.IsSuccessStatusCode())
                        {
                            LogMessageToDBAndConfig(dblt, MessageEnum.Info, response.ErrorMessages);
                        }
                    };
                }
                catch (Exception ex)
                {
                    LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                        $"GetAnnualisedSalImportSourceIntoTable Error: {GetInnerExceptionMessages(ex)}");
                }
                finally
                {
                    as_cont.Dispose();
                    sys_cont.Dispose();
                }
            }
        }

        /// <summary>
        /// MIF data rows in Received status are fetched from the API, and each row is posted to the
        /// trans import controller. The resulting status is posted back, and the row is read again
        /// for logging. Processing stops at the first status that is Failed and has an error
        /// message.
        /// </summary>
        private void GetMifDataToTransImportTable(DbListTable dblt)
        {
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                   
                    WebApiConnect wac = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Info, $"GetMifDataToTransImportTable Server: {dblt.DbServerName} DB: {dblt.DbName}", false);

                    TransImportController sic = new TransImportController(GetValbedorDBContext(dblt));
                    try
                    {
                        try
                        {
                            // All Received MIF rows come back in a single call, with no paging.
                            var pairList = wac.GetMifDataByByStatus(EChangeStatus.Received.ToString());

                            if (pairList.Any())
                            {
                                if (dblt.ExtraLogging)
                                {
                                    LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                        $"Returned {pairList.Count().ToString()} rows", true);
                                }

                                foreach (var vpair in pairList)
                                {
                                    // A null status view means the controller reported no change
                                    // for this row. Nothing is then posted back for it.
                                    var statusUpdateView = sic.PostTransImportRequest(vpair);

                                    if (statusUpdateView != null)
                                    {
                                        if (!string.IsNullOrEmpty(statusUpdateView.ErrorMessage))
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                                $"Staging table stsview response: {vpair.ChangeStatus}. ErrorMessage: {statusUpdateView.ErrorMessage}");
                                        }
                                        else
                                        {
                                            if (dblt.ExtraLogging)
                                            {
                                                LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                                    $"Staging table stsview response: {statusUpdateView.ChangeStatus}");
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(statusUpdateView.ErrorMessage) && statusUpdateView.ChangeStatus ==
                                            EChangeStatus.Failed.ToString())
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Error, "Stopped processing due to errors.");
                                            // A Failed status with an error message is posted
                                            // back and then stops the whole loop, so the
                                            // remaining rows stay in Received status for a later
                                            // run.
                                            wac.PostMifDataStatusUpdate(statusUpdateView);
                                            break;
                                        }

                                        // Send responses back to Web API
                                        WebApiResponse wr = wac.PostMifDataStatusUpdate(statusUpdateView);
                                        // On success the row is read again only so that its
                                        // ChangeStatus can be logged. A null MifDataId becomes 0.
                                        if (wr.IsSuccessStatusCode())
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Info, $"Posted Status Update for MifDataImportId {vpair.MifDataId}");

                                            MifDataView riv = wac.GetMifDataById(vpair.MifDataId.GetValueOrDefault());

                                            if (dblt.ExtraLogging)
                                            {
                                                LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                                    $"GetMifDataById status {riv.ChangeStatus}");
                                            }
                                        }
                                        else
                                        {
                                            string err = wr.ErrorMessages;
                                            // As elsewhere in this file, error text over 1000
                                            // characters is cut to 999 characters.
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                                $"GetMifDataById failed for {vpair.MifDataId.ToString()}.  Error: {(err.Length > 1000 ? err.Substring(0, 999) : err)}");
                                        }
                                    }
                                    else
                                    {
                                        if (dblt.ExtraLogging)
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                                                $"MifData PostMifDataStatusUpdate returned no status changes");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // This inner catch logs errors from the fetch and the loop while the
                            // finally block still disposes the controller. The outer catch covers
                            // failures while building the connection or the controller.
                            LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                $"Get MifData API Error: {GetInnerExceptionMessages(ex)}");
                        }
                    }
                    finally
                    {
                        sic.Dispose();
                        sic = null;

                    }
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                    $"GetMifDataToTransImportTable: {GetInnerExceptionMessages(ex)}");
            }
        }

        /// <summary>
        /// Two version entries are sent to the API in one request, both in the "Version" category.
        /// PayrollVersion is read from the Valbedor database, and ServiceVersion is the running
        /// assembly's version.
        /// </summary>
        private void PostServiceInfosToWebApi(DbListTable dblt)
        {
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                    
                    WebApiConnect wac = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Info, $"PostServiceInfosToWebApi Server: {dblt.DbServerName} DB: {dblt.DbName}", false);
                    List<ServiceInfoView> serviceInfoViewList = new List<ServiceInfoView>();

                    StagedEmployeeController sec = new StagedEmployeeController(GetValbedorDBContext(dblt), Constants.WebApiSource);
                        
                    // The enclosing check already limits this to Valbedor, so the else branch is
                    // never reached.
                    if (dblt.DbType == DbTypeEnum.Valbedor)
                    {
                        serviceInfoViewList.Add(new ServiceInfoView()
                        {
                            Category = "Version",
                            Key = "PayrollVersion",
                            Value = sec.GetValbedorVersion()
                        });
                    }
                    else
                    {
                        serviceInfoViewList.Add(new ServiceInfoView()
                        {
                            Key = "PayrollVersion",
                            Value = "Not Implemented"
                        });
                    }

                    try
                    {
                        serviceInfoViewList.Add(new ServiceInfoView()
                        {
                            Category = "Version",
                            Key = "ServiceVersion",
                            Value = Assembly.GetExecutingAssembly().GetName().Version.ToString()
                        });
                        WebApiResponse wr = wac.PostServiceInfoViewListHttpResponse(serviceInfoViewList);

                        // Success is logged only when extra logging is on, while a failure is
                        // always logged.
                        if (wr.IsSuccessStatusCode())
                        {
                            if (dblt.ExtraLogging)
                            {
                                LogMessageToDBAndConfig(dblt, MessageEnum.Info, "Posted all service info");
                            }
                        }
                        else
                        {
                            string err = wr.ErrorMessages;
                            LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                                $"PostServiceInfosToWebApi failed.  Error: {(err.Length > 1000 ? err.Substring(0, 999) : err)}");
                        }
                    }
                    finally
                    {
                        sec.Dispose();
                        sec = null;
                    }

                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                    $"PostServiceInfosToWebApi Error: {GetInnerExceptionMessages(ex)}");
            }
        }

        /// <summary>
        /// Lookup lists are read from Valbedor, blank entries are filtered out, and the rest are
        /// posted to the Web API in one request.
        /// </summary>
        private void PostLookupsToWebApi(DbListTable dblt)
        {
            try
            {
                // Other database types return at once, before any connection is made or any
                // message is logged.
                if (dblt.DbType != DbTypeEnum.Valbedor) return;

                var wac = GetWebApiConnect(dblt);
                LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                    $"PostLookupsToWebApi Server: {dblt.DbServerName} DB: {dblt.DbName}", false);

                StagedEmployeeController sec = new StagedEmployeeController(GetValbedorDBContext(dblt), Constants.WebApiSource);
                try
                {
                    // The lookups are copied into a list so that RemoveAndLogBlankLookups can
                    // remove entries in place.
                    var lookupsList = sec.GetLookups().ToList();
                    if (!lookupsList.Any())
                    {
                        LogIfExtra(dblt, "No lookups in Valbedor");
                        return;
                    }

                    RemoveAndLogBlankLookups(dblt, lookupsList);
                    // The count is taken after blank entries are removed, so it shows what is
                    // actually sent.
                    LogIfExtra(dblt, "Lookup records to send " + lookupsList.Count + " records");

                    var response = wac.PostLookupViewListHttpResponse(lookupsList);
                    HandleLookupPostResponse(dblt, response);
                }
                finally
                {
                    sec.Dispose();
                    sec = null;
                }
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error,
                    $"PostLookupsToWebApi Error: {GetInnerExceptionMessages(ex)}");
            }
        }

        /// <summary>
        /// The message is written at Info level only when the table has ExtraLogging set. It uses
        /// the logger's default for the third argument.
        /// </summary>
        private void LogIfExtra(DbListTable dblt, string message)
        {
            if (dblt.ExtraLogging)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Info, message);
            }
        }

        /// <summary>
        /// The list is changed in place. For the SuperFundId type, only its blank rows are dropped,
        /// and no error is logged. For any other type that has a blank Code or Description, every
        /// entry of that type is dropped and one error is logged. For example, a type with five
        /// entries, one of them blank, loses all five.
        /// </summary>
        private void RemoveAndLogBlankLookups(DbListTable dblt, List<LookupView> lookupsList)
        {
            // A blank is a null, empty or whitespace-only Code or Description. Distinct makes each
            // affected type appear once, so each type is logged once.
            var blankTypes = lookupsList.Where(v => string.IsNullOrWhiteSpace(v.Code) || string.IsNullOrWhiteSpace(v.Description))
                .Select(x => x.Type)
                .Distinct()
                .ToList();

            foreach (var type in blankTypes)
            {
                if (type == "SuperFundId")
                {
                    // This predicate is not limited to SuperFundId, so blank rows of other types
                    // are also removed here. Those types are still in blankTypes, however, so
                    // their remaining entries are removed in their own turn.
                    lookupsList.RemoveAll(v => string.IsNullOrWhiteSpace(v.Code) || string.IsNullOrWhiteSpace(v.Description));
                }
                else
                {
                    lookupsList.RemoveAll(x => x.Type == type);
                    LogMessageToDBAndConfig(dblt, MessageEnum.Error, $"Blank Lookup found for type {type}.");
                }
            }
        }

        /// <summary>
        /// The outcome of the lookup post is logged. A null response and a non-success status are
        /// each logged as errors. A success is logged with the update count and any info messages
        /// when the body can be parsed. A body that cannot be parsed only leads to the optional
        /// "Posted all lookup types" message.
        /// </summary>
        private void HandleLookupPostResponse(DbListTable dblt, WebApiResponse response)
        {
            if (response == null)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "PostLookupsToWebApi failed. Error: Null response object.");
                return;
            }

            if (!response.IsSuccessStatusCode())
            {
                // Null error text becomes empty, so the length check cannot throw.
                string err = response.ErrorMessages ?? string.Empty;
                string truncatedError = err.Length > 1000 ? err.Substring(0, 999) : err;
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, $"PostLookupsToWebApi failed. Error: {truncatedError}");
                return;
            }

            try
            {
                // The body is read with a blocking .Result call. A missing response or content
                // gives null here, and parsing then returns null.
                string raw = response.Response?.Content?.ReadAsStringAsync().Result;
                var parsed = ParseLookupPostBody(raw);
                if (parsed.HasValue)
                {
                    LogLookupPostSuccess(dblt, parsed.Value.updated, parsed.Value.infoMessages);
                }
                LogIfExtra(dblt, "Posted all lookup types");
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Error, "PostLookupsToWebApi response parse failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The method returns null when the body is blank or is not a JSON object, a JSON array
        /// included. The update count is read from either lookupListUpdated or LookupListUpdated
        /// and is 0 when both are missing. For example,
        /// {"lookupListUpdated":3,"infoMessages":["a","","a"]} yields (3, ["a"]), because blank and
        /// repeated messages are dropped.
        /// </summary>
        private (int updated, List<string> infoMessages)? ParseLookupPostBody(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;

            Newtonsoft.Json.Linq.JObject obj;
            try
            {
                obj = Newtonsoft.Json.Linq.JObject.Parse(raw);
            }
            catch
            {
                return null;
            }

            // A value that cannot be read as an int makes Value<int> throw. That exception is
            // caught by HandleLookupPostResponse and logged as a parse failure.
            int updated = (obj["lookupListUpdated"] ?? obj["LookupListUpdated"])?.Value<int>() ?? 0;
            var infoMessages = (obj["infoMessages"]?.Values<string>() ?? Enumerable.Empty<string>())
                .Where(m => !string.IsNullOrWhiteSpace(m))
                .Distinct()
                .ToList();

            return (updated, infoMessages);
        }

        private void LogLookupPostSuccess(DbListTable dblt, int updated, List<string> infoMessages)
        {
            // The success line is always logged. Each distinct info message then follows as a
            // separate Info entry that begins with "Warning".
            LogMessageToDBAndConfig(dblt, MessageEnum.Info,
                $"PostLookupsToWebApi succeeded. LookupListUpdated: {updated}.");
            foreach (var msg in infoMessages)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.Info, "PostLookupsToWebApi Warning: " + msg);
            }
        }

        /// <summary>
        /// A new WebApiConnect is built for each call from the table's ApiConnection settings,
        /// including the proxy details. Its OnLogError event is wired to this instance's
        /// wac_OnLogError handler.
        /// </summary>
        private WebApiConnect GetWebApiConnect(DbListTable dblt)
        {
            WebApiConnect wac =
                new WebApiConnect(dblt.ApiConnection.UserName, dblt.ApiConnection.Password,
                    dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url, dblt.ApiConnection.ProxyUrl, dblt.ApiConnection.ProxyUsername, dblt.ApiConnection.ProxyPassword);
            wac.OnLogError += wac_OnLogError;
            return wac;
        }

        /// <summary>
        /// This method builds the same kind of connection, but as a static method it sends
        /// OnLogError text to the shared _config logger under the table's DbDescription, marked as
        /// an Error.
        /// </summary>
        private static WebApiConnect GetWebApiConnectForWebhooks(DbListTable dblt)
        {
            WebApiConnect wac =
                new WebApiConnect(dblt.ApiConnection.UserName, dblt.ApiConnection.Password,
                    dblt.ApiConnection.ApiKey, dblt.ApiConnection.Url, dblt.ApiConnection.ProxyUrl, dblt.ApiConnection.ProxyUsername, dblt.ApiConnection.ProxyPassword);

            wac.OnLogError += (logString) => _config.LogMessage(dblt.DbDescription, MessageEnum.Error, $"WebApi OnLogError: {logString}");
            return wac;
        }

        /// <summary>
        /// The innermost message is put first, and the whole chain follows it. For example, an
        /// outer error "A" wrapping "B", which wraps "C", gives "C.\n Full error: Error: A ** Inner
        /// Error: B ** Inner Error: C". With no inner exception, the result is ".\n Full error:
        /// Error: A".
        /// </summary>
        private string GetInnerExceptionMessages(Exception exc)
        {
            string msg = $"Error: {exc.Message}";
            var lastException = "";
            while (exc.InnerException != null)
            {
                msg += " ** Inner Error: " + exc.InnerException.Message;
                lastException = exc.InnerException.Message;
                exc = exc.InnerException;
            }
            return lastException + ".\n Full error: " + msg;
        }

        public MifDataStatusUpdateView statusUpdateView { get; set; }
    }
}
