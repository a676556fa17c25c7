/*
 * Adds three scheduled jobs to the service, each run for one configured database (DbListTable) and
 * each catching and logging its own exceptions. PutChangeEmployeeToWebApi pushes employee change
 * statuses that Valbedor has set to the Web API, then reads each one back and clears the
 * database's changed flag. GetChangeLeaveToStagedTables goes the other way: it pulls leave plans
 * in New status from the Web API, stages each one through LeavePlanningController, and posts the
 * resulting status back. PollAuditTableForWebhooks reads the audit table past a saved watermark,
 * groups rows by employee, builds a filtered list of field changes, and sends one webhook per
 * employee before it saves the new watermark.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceProcess;
using ClientServicesConfigLib;
using DorriRex;
using DorriRex.Controllers;
using DorriRex.Utils;
using static DorriRex.Utils.Enums;
using NHibernate;
using WebAPIConnectLib;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using WebhookNotificationService;

namespace EllaLor
{
    public partial class ClientServicesService : ServiceBase
    {
        /// <summary>
        /// Runs only for Valbedor databases. Each changed record goes through three calls: post the
        /// status to the Web API, read it back and compare, then reset the changed flag in
        /// Valbedor. The flag is reset only when every check passes, so a record that fails is sent
        /// again on a later run.
        /// </summary>
        private void PutChangeEmployeeToWebApi(DbListTable dblt)
        {
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                    var wac = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.information,
                        string.Concat("PutChangeEmployeeToWebApi Server: ", dblt.DbServerName, " DB: ", dblt.DbName), false);

                    // One controller and database context serve the whole batch and are disposed
                    // when the using block ends, including after an exception.
                    using (var m = new StagedEmployeeController(GetValbedorDBContext(dblt), Constants.WebApiSource))
                    {
                        var changeEmployeeStatusUpdates = m.GetChangeEmployeeStatusUpdateList(GetStagedEmployeeFilters.Changed, 0);
                        // The result is materialised once, so the Any, Count and foreach calls
                        // below do not enumerate the source again.
                        var updates = changeEmployeeStatusUpdates as IList<ChangeEmployeeStatusUpdateView> ?? changeEmployeeStatusUpdates.ToList();
                        if (updates.Any())
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.information,
                                    "Valbedor changed " + updates.Count().ToString() + " records", true);
                            foreach (var changeEmployeeStatusUpdate in updates)
                            {
                                // Records that are still Processing are skipped and keep their
                                // flag, so they are looked at again on the next run.
                                if (changeEmployeeStatusUpdate.ChangeStatus != EmployeeEnums.EChangeStatus.Processing.ToString())
                                {
                                    var response = wac.PostChangeEmployeeStatusUpdateWithRetries(changeEmployeeStatusUpdate, 0);
                                    var success = response.IsSuccessStatusCode();
                                    // A 400 from the post is logged and then treated as success,
                                    // so the flag is still reset and the rejected record is not
                                    // resent forever. Other failures fall through to the else
                                    // branch and keep the flag.
                                    if (!success && response.StatusCode() == HttpStatusCode.BadRequest)
                                    {
                                        var msg = response.ErrorMessages;
                                        // Error text longer than 1000 characters is cut to its
                                        // first 999 before it is logged.
                                        LogMessageToDBAndConfig(dblt, MessageEnum.error, "PostChangeEmployeeStatusUpdate failed for " + changeEmployeeStatusUpdate.ChangeEmployeeId.ToString() + ".  Error: " + (msg.Length > 1000 ? msg.Substring(0, 999) : msg), true);
                                        success = true;
                                    }
                                    if (success)
                                    {
                                        if (dblt.ExtraLogging)
                                            LogMessageToDBAndConfig(dblt, MessageEnum.information, string.Format("Posted Status Update for ChangeEmployeeId {0} to WebAPI.", changeEmployeeStatusUpdate.ChangeEmployeeId), true);
                                        // A read-back confirms that the Web API stored the status
                                        // that was sent.
                                        var response1 = wac.GetChangeEmployeeByIdViewHttpResponse(changeEmployeeStatusUpdate.ChangeEmployeeId);
                                        if (response1.IsSuccessStatusCode())
                                        {
                                            // Blocks on the async read, since this method is
                                            // synchronous.
                                            var ceV = response1.Response.Content.ReadAsAsync<ChangeEmployeeView>().Result;
                                            // If the stored status differs from the one sent,
                                            // success is cleared so the flag stays set and the
                                            // record is posted again on the next run.
                                            if (ceV.ChangeStatus != changeEmployeeStatusUpdate.ChangeStatus)
                                            {
                                                LogMessageToDBAndConfig(dblt, MessageEnum.error, "PostChangeEmployeeStatusUpdate WebApi has different value for Change Status for Id " + changeEmployeeStatusUpdate.ChangeEmployeeId.ToString() + " status sent " + changeEmployeeStatusUpdate.ChangeStatus + ", but WebAPI has " + ceV.ChangeStatus, true);
                                                success = false;
                                            } 
                                        }
                                        else
                                        {
                                            LogMessageToDBAndConfig(dblt, MessageEnum.error, "PostChangeEmployeeStatusUpdate WebApi get failed for error for Id " + changeEmployeeStatusUpdate.ChangeEmployeeId.ToString() + ": " + response1.ErrorMessages, true);
                                            // A 400 or 404 on the read-back still counts as
                                            // success, so the flag is reset. Any other failure
                                            // leaves the ChangedByValbedor flag set, and the
                                            // record is picked up again on the next run.
                                            success = response1.StatusCode() == HttpStatusCode.BadRequest || response1.StatusCode() == HttpStatusCode.NotFound;
                                        }
                                        if (success)
                                        {
                                            // The reset takes a one-item list, and only the first
                                            // returned view is checked for an error message.
                                            var updateStatuses = m.ResetChangedByValbedorFlag(new List<int>() { changeEmployeeStatusUpdate.ChangeEmployeeId });
                                            var updateStatus = updateStatuses as IList<ChangeEmployeeStatusUpdateView> ?? updateStatuses.ToList();
                                            if (updateStatus.Any())
                                            {
                                                var statusUpdate = updateStatus.FirstOrDefault();
                                                if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                                                    LogMessageToDBAndConfig(dblt, MessageEnum.error, "PostChangeEmployeeStatusUpdate failed for " + changeEmployeeStatusUpdate.ChangeEmployeeId.ToString() + ".  Error: " + statusUpdate.ErrorMessage, true);
                                                else
                                                    LogMessageToDBAndConfig(dblt, MessageEnum.information, "Successfully updated ChangeStatus ChangeEmployeeId " + changeEmployeeStatusUpdate.ChangeEmployeeId.ToString() + " to WebApi and Valbedor", true);
                                            }
                                            else
                                            {
                                                // An empty result from the reset is logged as an
                                                // error. The flag state is then unknown, and the
                                                // record may be picked up again.
                                                LogMessageToDBAndConfig(dblt, MessageEnum.error, "PostChangeEmployeeStatusUpdate call to ResetChangedByValbedorFlag returned no results for " + changeEmployeeStatusUpdate.ChangeEmployeeId.ToString(), true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var msg1 = response.ErrorMessages;
                                        LogMessageToDBAndConfig(dblt, MessageEnum.error, "PostChangeEmployeeStatusUpdate failed for " + changeEmployeeStatusUpdate.ChangeEmployeeId.ToString() + ".  Error: " + (msg1.Length > 1000 ? msg1.Substring(0, 999) : msg1), true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.information, "No records changed by Valbedor", false);
                        }
                    }
                }
                else
                {
                    // Any database type other than Valbedor logs this error on every call.
                    LogMessageToDBAndConfig(dblt, MessageEnum.error,  "PutChangeEmployeeToWebApi not supported for FenteVik yet", true);
                }
                
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.error, "PutChangeEmployeeToWebApi  Error: " + GetInnerExceptionMessages(ex), true);
            }
        }

        /// <summary>
        /// Entry point for webhook polling. It checks that the database is Valbedor and has targets
        /// before it opens a payroll session, and it logs any exception from the batch.
        /// </summary>
        private void PollAuditTableForWebhooks(DbListTable dblt)
        {
            try
            {
                // Databases that are not Valbedor return silently here, unlike
                // PutChangeEmployeeToWebApi, which logs an error for them.
                if (dblt.DbType != DbTypeEnum.Valbedor)
                    return;

                // Targets are held per DbListId. TryGetValue leaves targets null when none are
                // registered, and the next check handles that.
                _webhookTargets.TryGetValue(dblt.DbListId, out var targets);
                // Returning here leaves the watermark where it was. Audit rows keep building up
                // and are processed once targets are registered, unless the watermark is still 0,
                // in which case the first-run branch skips them.
                if (targets == null || targets.Count == 0)
                {
                    if (dblt.ExtraLogging)
                        LogMessageToDBAndConfig(dblt, MessageEnum.information, "PollAuditTableForWebhooks: No active webhook targets registered, skipping audit query.", false);
                    return;
                }

                // Webhooks use their own Web API connection, separate from the one used by the
                // status sync methods.
                var wac = GetWebApiConnectForWebhooks(dblt);
                ProcessAuditWebhookBatch(dblt, wac, targets);
            }
            catch (Exception ex)
            {
                LogMessageToDBAndConfig(dblt, MessageEnum.error,
                    "PollAuditTableForWebhooks Error: " + GetInnerExceptionMessages(ex), true);
            }
        }

        /// <summary>
        /// Handles one polling pass: it reads audit rows newer than the watermark, resolves each to
        /// an employee id, sends webhooks per employee, and then saves the watermark.
        /// </summary>
        private void ProcessAuditWebhookBatch(DbListTable dblt, WebAPIConnectLib.WebApiConnect wac, List<WebhookTargetInfo> targets)
        {
            // The session factory is built from the Valbedor database context. The session opened
            // from it is used both for the audit query and for the fund lookups in
            // FireWebhookForEmployee.
            var sessionFactory = Helper.CreatePayrollSession(GetValbedorDBContext(dblt));
            ISession session = null;
            try
            {
                session = sessionFactory.OpenSession();

                // First run: initialise watermark to end of audit table so we only capture future changes.
                // Do not try to reconstruct historical events retrospectively.
                if (dblt.LastProcessedAuditId == 0)
                {
                    // ISNULL makes an empty audit table give 0. The watermark then stays 0, and
                    // the next run enters this first-run branch again.
                    var maxId = Convert.ToInt64(session
                        .CreateSQLQuery("SELECT ISNULL(MAX(iEvodAuditID), 0) FROM _etblAudit")
                        .UniqueResult());
                    dblt.LastProcessedAuditId = maxId;
                    // Config writes are made under ConfigFileLock, so they are serialised with
                    // other writers that use the same lock.
                    lock (ConfigFileLock) { _config.SaveAuditWatermark(dblt.DbListId, dblt.LastProcessedAuditId); }
                    LogMessageToDBAndConfig(dblt, MessageEnum.information,
                        $"PollAuditTableForWebhooks: First run, initialising watermark to {dblt.LastProcessedAuditId} for DB {dblt.DbName}. Only future changes will trigger webhooks.", true);
                    return;
                }

                // Builds one named placeholder per trigger table. For example, three tables give
                // ":t0, :t1, :t2" for the IN list.
                var tableParams = string.Join(", ",
                    WebhookTriggerTables.Select((_, i) => ":t" + i.ToString()));

                // LEFT JOIN each child table so every audit row resolves to the
                // _iptblEmployee.iEmployeeID it belongs to. Rows on _iptblEmployee
                // use their own table id directly.
                var auditSql = @"WITH AuditCasted AS (
                    SELECT iEvodAuditID, cTableName, cTableID, cFieldName, cApplication, cAgentName, dUpdateDate, cNewValue,
                           TRY_CAST(cTableID AS INT) AS iTableIDInt
                    FROM _etblAudit
                    WHERE iEvodAuditID > :pLastAuditId
                      AND cTableName IN (" + tableParams + @"))
                SELECT A.iEvodAuditID, A.cTableName, A.cTableID, A.cFieldName, A.cApplication, A.cAgentName, A.dUpdateDate, A.cNewValue,
                       COALESCE(
                           CASE WHEN A.cTableName = '_iptblEmployee' THEN A.iTableIDInt END,
                           eb.iEmployeeID, el.iEmployeeID, esf.iEmployeeID, esc.iEmployeeID,
                           ead.iEmployeeID, ear.iEmployeeID, eem.iEmployeeID) AS ResolvedEmployeeId
                FROM AuditCasted A
                LEFT JOIN _iptblEmployeeBank              eb  ON A.cTableName = '_iptblEmployeeBank'              AND eb.idEmployeeBank         = A.iTableIDInt
                LEFT JOIN _iptblEmployeeLeave             el  ON A.cTableName = '_iptblEmployeeLeave'             AND el.idEmployeeLeave        = A.iTableIDInt
                LEFT JOIN _iptblEmployeeSuperFunds        esf ON A.cTableName = '_iptblEmployeeSuperFunds'        AND esf.idEmployeeSuperFund   = A.iTableIDInt
                LEFT JOIN _iptblEmployeeSuperContributions esc ON A.cTableName = '_iptblEmployeeSuperContributions' AND esc.idEmployeeSuperCont   = A.iTableIDInt
                LEFT JOIN _iptblEmployeeAddsDeds          ead ON A.cTableName = '_iptblEmployeeAddsDeds'          AND ead.idEmployeeAddDed      = A.iTableIDInt
                LEFT JOIN _iptblEmployeeAdditionalRates   ear ON A.cTableName = '_iptblEmployeeAdditionalRates'   AND ear.idEmployeeAdditionalRate = A.iTableIDInt
                LEFT JOIN _iptblEmployeeEmail             eem ON A.cTableName = '_iptblEmployeeEmail'             AND eem.idEmail               = A.iTableIDInt
                ORDER BY A.iEvodAuditID";

                // AddScalar fixes each column's type. Each result row comes back as an object[]
                // with its columns in the order of the AddScalar calls.
                var query = session.CreateSQLQuery(auditSql)
                    .AddScalar("iEvodAuditID", NHibernate.NHibernateUtil.Int32)
                    .AddScalar("cTableName", NHibernate.NHibernateUtil.String)
                    .AddScalar("cTableID", NHibernate.NHibernateUtil.String)
                    .AddScalar("cFieldName", NHibernate.NHibernateUtil.String)
                    .AddScalar("cApplication", NHibernate.NHibernateUtil.String)
                    .AddScalar("cAgentName", NHibernate.NHibernateUtil.String)
                    .AddScalar("dUpdateDate", NHibernate.NHibernateUtil.DateTime)
                    .AddScalar("cNewValue", NHibernate.NHibernateUtil.String)
                    .AddScalar("ResolvedEmployeeId", NHibernate.NHibernateUtil.Int32)
                    .SetParameter("pLastAuditId", dblt.LastProcessedAuditId);

                // Binds t0, t1 and so on to WebhookTriggerTables by index, matching the
                // placeholders built above.
                for (var i = 0; i < WebhookTriggerTables.Length; i++)
                {
                    query.SetParameter("t" + i.ToString(), WebhookTriggerTables[i]);
                }

                var results = query.List<object[]>();

                // No new rows means no webhooks are sent and the watermark is left as it is.
                if (results == null || results.Count == 0)
                {
                    if (dblt.ExtraLogging)
                        LogMessageToDBAndConfig(dblt, MessageEnum.information, "PollAuditTableForWebhooks: No new audit entries found.", false);
                    return;
                }

                LogMessageToDBAndConfig(dblt, MessageEnum.information,
                    $"PollAuditTableForWebhooks: Found {results.Count} new audit entries for DB {dblt.DbName}.", false);

                // The scan starts from the current watermark and is passed by ref, so the parser
                // can raise it as it reads rows. Parse problems are reported through the error
                // logging callback.
                var newWatermark = dblt.LastProcessedAuditId;
                var grouped = AuditRowParser.GroupAuditRowsByEmployee(results, ref newWatermark,
                    msg => LogMessageToDBAndConfig(dblt, MessageEnum.error, msg, true));

                // Each employee's webhook runs in its own try/catch inside FireWebhookForEmployee,
                // so one failure does not stop the other employees or stop the watermark from
                // advancing.
                foreach (var kvp in grouped)
                {
                    FireWebhookForEmployee(dblt, wac, targets, kvp.Key, kvp.Value, session);
                }

                // The watermark is saved only after every group has been handled. If an exception
                // is thrown earlier, the old watermark stays and the same rows are read again on
                // the next run.
                lock (ConfigFileLock) { _config.SaveAuditWatermark(dblt.DbListId, newWatermark); }
                LogMessageToDBAndConfig(dblt, MessageEnum.information,
                    $"PollAuditTableForWebhooks: Processed {grouped.Count} employees, watermark updated to {newWatermark}.", false);
            }
            finally
            {
                // Roll back the transaction opened for the reads and release the connection.
                if (session != null && session.Transaction != null && session.Transaction.IsActive)
                    session.Transaction.Rollback();
                session?.Close();
                session?.Dispose();
            }
        }

        /// <summary>
        /// Builds and sends one webhook for one employee's batch of audit entries. The event type,
        /// source and timestamp are worked out from all of the entries, while the change list holds
        /// only mapped, deduplicated fields.
        /// </summary>
        private void FireWebhookForEmployee(DbListTable dblt, WebAPIConnectLib.WebApiConnect wac,
            List<WebhookTargetInfo> targets, string resolvedEmployeeId, List<AuditEntry> entries,
            ISession payrollSession)
        {
            try
            {
                // Infer the event type from the entries before they are filtered.
                var eventType = DetermineEventType(entries);

                // Returns only the entries that map to a property and resolve to an entity id,
                // with each one appearing once.
                var fieldChanges = BuildWebhookFieldChanges(payrollSession, resolvedEmployeeId, entries);
                if (fieldChanges.Count == 0)
                {
                    if (dblt.ExtraLogging)
                        LogMessageToDBAndConfig(dblt, MessageEnum.information,
                            $"PollAuditTableForWebhooks: Suppressing webhook for employee {resolvedEmployeeId} — no mapped fields after filtering", false);
                    // When nothing is left after filtering, no webhook is sent, even if audit rows
                    // existed for the employee.
                    return;
                }

                // Derive the source product from the upstream cApplication column,
                // falling back to GalnoMex when nothing is present.
                var source = entries
                    .Where(e => !string.IsNullOrEmpty(e.Application))
                    .GroupBy(e => e.Application)
                    .OrderByDescending(g => g.Count())
                    .Select(g => g.Key)
                    .FirstOrDefault() ?? "GalnoMex";

                // Use the latest audit timestamp in the batch, in UTC.
                var timestamp = entries.Max(e => e.UpdateDate).ToUniversalTime();

                if (dblt.ExtraLogging)
                    LogMessageToDBAndConfig(dblt, MessageEnum.information,
                        $"PollAuditTableForWebhooks: Firing webhook for employee {resolvedEmployeeId}, event={eventType}, changes={fieldChanges.Count}, source={source}", false);

                // The API key comes from the database's own API connection settings.
                var request = new WebhookNotificationRequest
                {
                    EntityType = "employee",
                    EntityId = resolvedEmployeeId,
                    EventType = eventType,
                    Changes = fieldChanges,
                    ApiKey = dblt.ApiConnection.ApiKey,
                    Timestamp = timestamp,
                    Source = source
                };

                // Delivery to every target is handed to the notification service. Its info
                // messages are logged with the flag false and its errors with the flag true.
                WebhookNotificationService.WebhookNotificationService.SendNotifications(
                    wac, targets, request,
                    msg => LogMessageToDBAndConfig(dblt, MessageEnum.information, msg, false),
                    msg => LogMessageToDBAndConfig(dblt, MessageEnum.error, msg, true));
            }
            catch (Exception ex)
            {
                // Only the top-level exception message is logged here, unlike the other catch
                // blocks, which log GetInnerExceptionMessages.
                LogMessageToDBAndConfig(dblt, MessageEnum.error,
                    $"PollAuditTableForWebhooks: Error processing employee {resolvedEmployeeId}: {ex.Message}", true);
            }
        }

        /// <summary>
        /// Turns raw audit entries into webhook changes. Each change needs a field mapping and an
        /// entity id, and duplicates within the batch are dropped.
        /// </summary>
        private static List<WebhookFieldChange> BuildWebhookFieldChanges(
            ISession session,
            string resolvedEmployeeId,
            List<AuditEntry> entries)
        {
            var webhookChanges = new List<WebhookFieldChange>();
            // A null list gives an empty result, which the caller treats as nothing to send.
            if (entries == null) return webhookChanges;

            // Map super contribution row ids to their parent fund ids; fund-level
            // entries pass through unchanged via TryResolveWebhookEntityId.
            var contribToFund = BuildContributionFundMap(session, resolvedEmployeeId, entries);

            // Within-batch dedupe on (TableName, EntityId, FieldName) so each
            // logical field change is sent only once.
            var seen = new HashSet<string>(StringComparer.Ordinal);

            foreach (var entry in entries)
            {
                if (entry == null) continue;
                // Entries that lack either a table name or a field name cannot be mapped, so they
                // are skipped.
                if (string.IsNullOrEmpty(entry.TableName) || string.IsNullOrEmpty(entry.FieldName)) continue;

                if (!AuditFieldMapping.TryGetCamelCasePropertyName(entry.TableName, entry.FieldName, out var camel))
                {
                    // Unmapped audit rows are skipped; surface them while debugging.
                    if (Debugger.IsAttached)
                    {
                        Debug.WriteLine(
                            $"Webhook change skipped: table={entry.TableName}, field={entry.FieldName} " +
                            $"(not in AuditFieldMapping)." );
                    }
                    continue;
                }

                // Contribution entries whose fund cannot be resolved are dropped here. Entries for
                // other tables always resolve.
                if (!TryResolveWebhookEntityId(entry, contribToFund, out var entityId)) continue;

                // Key must include EntityId so changes on different funds are not
                // collapsed into a single (TableName, FieldName) event.
                var key = entry.TableName + "|" + entityId + "|" + camel;
                // HashSet.Add returns false for a key already seen. For example, two audit rows
                // for the same field on bank row 42 produce one change.
                if (!seen.Add(key)) continue;

                webhookChanges.Add(new WebhookFieldChange
                {
                    TableName = entry.TableName,
                    EntityId = entityId,
                    FieldName = camel
                });
            }

            return webhookChanges;
        }

        // Resolve the super contribution row ids in this batch to their fund ids.
        private static Dictionary<string, string> BuildContributionFundMap(
            ISession session, string resolvedEmployeeId, List<AuditEntry> entries)
        {
            if (session is null || !int.TryParse(resolvedEmployeeId, out var empInt))
                return new Dictionary<string, string>();
            // Only contribution rows with a non-empty TableId are passed to the resolver. The
            // query is deferred and runs when the resolver enumerates it.
            var ids = entries
                .Where(e => e != null && e.TableName == "_iptblEmployeeSuperContributions" && !string.IsNullOrEmpty(e.TableId))
                .Select(e => e.TableId);
            return SuperContributionFundResolver.ResolveToFundIds(session, empInt, ids);
        }

        // Resolve the webhook EntityId for an audit entry: employee-table entries
        // carry no entity id, contribution entries resolve to their parent fund id,
        // and other child tables use their own TableId.
        private static bool TryResolveWebhookEntityId(
            AuditEntry entry,
            Dictionary<string, string> contribToFund,
            out string entityId)
        {
            // Employee-table changes use an empty entity id, so their dedupe keys differ only by
            // table and field.
            if (entry.TableName == EmployeeTableName)
            {
                entityId = string.Empty;
                return true;
            }

            if (entry.TableName == "_iptblEmployeeSuperContributions")
            {
                // TableId may be null when the audit row had no cTableID; treat it as empty.
                if (contribToFund.TryGetValue(entry.TableId ?? string.Empty, out entityId) && !string.IsNullOrEmpty(entityId))
                    return true;
                // An empty fund id from the map counts as unresolved, the same as a missing key.
                entityId = null;
                return false;
            }

            // Other child tables identify the entity by their own row id. A null TableId becomes
            // an empty string.
            entityId = entry.TableId ?? string.Empty;
            return true;
        }

        // A '(Deleted)' value marks a delete; at least three core identity fields
        // written on the employee table mark a create; anything else is an update.
        private static string DetermineEventType(List<AuditEntry> entries)
        {
            // The match is exact and case-sensitive.
            if (entries.Any(e => e.NewValue == "(Deleted)"))
                return "employee.deleted";

            var employeeEntries = entries.Where(e => e.TableName == EmployeeTableName).ToList();
            if (employeeEntries.Any())
            {
                // Count how many of the core create fields are present; a single-field
                // update does not qualify.
                var coreCreateFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "cEmpCode", "cFirstName", "cSurname", "cTitle", "dBirthDate", "dStartDate"
                };
                // Field names are compared without case against the six core fields. For example,
                // cEmpCode, cFirstName and cSurname together reach 3 and give created, while two
                // of them give updated.
                var changed = employeeEntries.Count(e => coreCreateFields.Contains(e.FieldName));
                if (changed >= 3)
                    return "employee.created";
            }

            return "employee.updated";
        }
        /// <summary>
        /// Pulls leave plans in New status from the Web API, stages each one in Valbedor, and posts
        /// the staging status back to the Web API. Databases that are not Valbedor are skipped
        /// without any log entry.
        /// </summary>
        private void GetChangeLeaveToStagedTables(DbListTable dblt)
        {
            // step records the last step reached, so the catch block's log shows where the
            // failure happened.
            var step = "1";
            try
            {
                if (dblt.DbType == DbTypeEnum.Valbedor)
                {
                    var wac = GetWebApiConnect(dblt);
                    LogMessageToDBAndConfig(dblt, MessageEnum.information,
                        string.Concat("GetChangeLeaveToStagedTables Server: ", dblt.DbServerName, " DB: ", dblt.DbName), false);

                    var valbedorDbContext = GetValbedorDBContext(dblt);
                    step = "2";
                    using (var m = new LeavePlanningController(valbedorDbContext))
                    {
                        step = "3";
                        step = "5";

                        // The whole list is fetched and materialised before any staging, so each
                        // plan is read once per run.
                        var leavePlanningViews = wac.GetLeavePlanningByStatus(EmployeeEnums.EChangeStatus.New.ToString()).ToList();
                        if (leavePlanningViews.Any())
                        {
                            if (dblt.ExtraLogging)
                                LogMessageToDBAndConfig(dblt, MessageEnum.information,
                                    "Returned " + leavePlanningViews.Count().ToString() + " rows", true);
                            foreach (var leavePlanningView in leavePlanningViews)
                            {
                                step = "6";
                                // Each plan is posted on its own in a one-item list, so the status
                                // for that plan can be tied to it.
                                var leavePlanningViewList = new List<LeavePlanningView>() { leavePlanningView };
                                step = "7";
                                var stsViews = m.PostLeavePlanningRequests(leavePlanningViewList);
                                step = "8";
                                var stsViewsList = stsViews as IList<LeavePlanningStatusUpdateView> ??
                                                   stsViews.ToList();
                                step = "9";
                                if (stsViewsList.Any())
                                {
                                    // Only the first status view is used for the post back.
                                    var lpsUpdate = stsViewsList[0];
                                    step = "10";
                                    if (!string.IsNullOrEmpty(lpsUpdate.ErrorMessage))
                                        LogMessageToDBAndConfig(dblt, MessageEnum.error,
                                            "Staging table stsview response: " + lpsUpdate.ChangeStatus + ". ErrorMessage: " + lpsUpdate.ErrorMessage, true);
                                    else if (dblt.ExtraLogging)
                                        LogMessageToDBAndConfig(dblt, MessageEnum.information,
                                            "Staging table stsview response: " + lpsUpdate.ChangeStatus, true);
                                    // A CompleteExceptions status with an error message logs this
                                    // error, but the loop still goes on with the next plan.
                                    if (!string.IsNullOrEmpty(lpsUpdate.ErrorMessage))
                                    {
                                        if (lpsUpdate.ChangeStatus ==
                                            EmployeeEnums.EChangeStatus.CompleteExceptions.ToString())
                                            LogMessageToDBAndConfig(dblt, MessageEnum.error,
                                                "Stopped processing due to errors.", true);
                                    }
                                    step = "10.5";
                                    // The status is posted back whether or not staging reported an
                                    // error message, so the Web API also receives exception
                                    // statuses.
                                    var postLeavePlanningStatusUpdate = wac.PostLeavePlanningStatusUpdate(lpsUpdate);
                                    step = "11";
                                    if (postLeavePlanningStatusUpdate.IsSuccessStatusCode())
                                    {
                                        LogMessageToDBAndConfig(dblt, MessageEnum.information,
                                            string.Format("Posted Status Update for LeavePlanningId {0}",
                                                leavePlanningView.LeavePlanningId), true);
                                        // A null LeavePlanningId is read back as 0. The read-back
                                        // is used only for the extra log line.
                                        var leavePlanningView1 =
                                            wac.GetLeavePlanningById(leavePlanningView.LeavePlanningId.GetValueOrDefault());
                                        if (dblt.ExtraLogging)
                                            LogMessageToDBAndConfig(dblt, MessageEnum.information,
                                                "GetLeavePlanningById status " + leavePlanningView1.ChangeStatus, true);
                                    }
                                    else
                                    {
                                        // Error text longer than 1000 characters is cut to its
                                        // first 999 before it is logged.
                                        var msg = postLeavePlanningStatusUpdate.ErrorMessages;
                                        LogMessageToDBAndConfig(dblt, MessageEnum.error, "GetLeavePlanningById failed for " + leavePlanningView.LeavePlanningId.ToString() + ".  Error: " + (msg.Length > 1000 ? msg.Substring(0, 999) : msg), true);
                                    }
                                }
                                else if (dblt.ExtraLogging)
                                {
                                    LogMessageToDBAndConfig(dblt, MessageEnum.information,
                                        "LeavePlanning PostLeavePlanningStatusUpdate returned no status changes for id " +
                                        leavePlanningView.LeavePlanningId.ToString(), true);
                                }
                            }
                        }
                        else
                        if (dblt.ExtraLogging)
                            LogMessageToDBAndConfig(dblt, MessageEnum.information,
                                "Returned no rows", false);
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry starts with the last step reached, which shows how far the run got
                // before the exception.
                LogMessageToDBAndConfig(dblt, MessageEnum.error,
                    "GetChangeLeaveToStagedTables: " + step + ". " + GetInnerExceptionMessages(ex), true);
            }
        }
    }
}
