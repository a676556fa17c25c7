/*
 * Turns incoming employee change requests into either direct edits of an existing Employee row or
 * new StagedEmployee rows, and reports each outcome as a ChangeEmployeeStatusUpdateView.
 * ProcessChangeEmployee is the entry point: it opens a transaction on the main session, sends the
 * request to ProcessImmediateUpdates or ProcessStagedUpdates, and commits only when the shared
 * status object ends with no error message. Every step writes its errors into that same status
 * object, so later steps read ErrorMessage to decide whether to go on. The ChangedToStaged
 * overloads and ChangedDetailToStaged copy only the values a request supplies onto entities, with
 * detail rows flattened onto the parent staged row. The remaining members list staged rows by
 * state, reset a flag, validate state and country pairs, and pass lookup queries on to Helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorriRex.Entities;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using DorriRex.Utils;
using NHibernate;

namespace DorriRex.Managers
{
    /// <summary>
    /// Holds two NHibernate sessions and an import source fixed at construction. Every staged-row
    /// query filters on that source, and each staged row built here is stamped with it, so two
    /// managers built with different sources see separate sets of staged rows.
    /// </summary>
    public class StagedEmployeeManager
    {
        /// <summary>
        /// Main session: every query, save and transaction in this class goes through it, including
        /// the ones in methods that also receive a session parameter.
        /// </summary>
        private readonly ISession _session;
        /// <summary>
        /// Used only by the three GetLookupsList overloads, where it is passed to
        /// Helper.GetLookupList ahead of the main session.
        /// </summary>
        private readonly ISession _commonSession;
        /// <summary>
        /// Compared with the Source column in every staged query below and written to Source on
        /// each staged row that ChangedToStaged fills.
        /// </summary>
        private readonly int _importSource;

        public StagedEmployeeManager(ISession session, ISession commonSession, int? importSource = Constants.WebApiSource)
        {
            _session = session;
            _commonSession = commonSession;
            // When importSource is omitted it is Constants.WebApiSource; an explicit null boxes to
            // a null object, and Convert.ToInt32 of a null object returns 0, so the source becomes
            // 0.
            _importSource = Convert.ToInt32(importSource);
        }

        /// <summary>
        /// Returns one status for one change request. Exceptions raised inside the try block are
        /// caught: the transaction is rolled back and the exception text goes into ErrorMessage, so
        /// the caller gets a status instead of an exception.
        /// </summary>
        public ChangeEmployeeStatusUpdateView ProcessChangeEmployee(ChangeEmployeeView changeEmployee)
        {
            // The status starts as Errored, so any path that ends without setting a success status
            // is reported as a failure. A request with no ChangeEmployeeId is reported with id 0.
            var statusUpdate = new ChangeEmployeeStatusUpdateView
            {
                ChangeEmployeeId = changeEmployee.ChangeEmployeeId ?? 0,
                ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString(),
                ChangeStatusDateTime = DateTime.UtcNow,
                EmpCode = changeEmployee.EmpCode
            };
            // ChangeStatusDate receives the same full UTC timestamp as ChangeStatusDateTime; no
            // truncation to the date part is done here, unlike in
            // GetChangeEmployeeStatusUpdateList.
            statusUpdate.ChangeStatusDate = statusUpdate.ChangeStatusDateTime;

            // With Auto flush mode NHibernate flushes pending saves before a query that needs
            // them, so queries run later in this transaction see rows saved earlier in it.
            _session.FlushMode = NHibernate.FlushMode.Auto;

            // Both processing methods are handed this same _session and also query _session
            // directly, so every Save they make joins this one transaction.
            var transaction = _session.BeginTransaction();

            try
            {
                // Decides commit versus rollback at the end; it becomes true only when the chosen
                // processing step leaves ErrorMessage empty.
                var isAllGood = false;
                // A fresh staged entity is made for every request. The staged path fills it and
                // saves it below; the immediate path fills and saves it only when an existing
                // employee is updated, and otherwise leaves it unused.
                var stagedEmployee = new StagedEmployee();

                // The request flag picks the route: immediate changes edit the Employee row
                // directly, while all other requests are only queued as a staged row for later
                // processing.
                if (changeEmployee.ImmediateImmediately)
                {
                    ProcessImmediateUpdates(_session, changeEmployee, stagedEmployee, statusUpdate);

                    // Success is judged by ErrorMessage alone, not by ChangeStatus; on success
                    // ProcessImmediateUpdates has already set Processed or Unprocessed itself.
                    if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                    {
                        isAllGood = true;
                    }
                }
                else
                {
                    // This fills stagedEmployee and runs duplicate checks but does not save; the
                    // save happens just below, and only when no error was recorded.
                    ProcessStagedUpdates(_session, changeEmployee, stagedEmployee, statusUpdate);

                    if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                    {
                        // Save staged (default)
                        _session.Save(stagedEmployee);
                        // Staged changes are reported as Unprocessed because they are only queued
                        // here and not yet applied to the employee.
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Unprocessed.ToString();
                        isAllGood = true;
                    }
                }

                if (isAllGood)
                {
                    // IsActive is checked so that Commit or Rollback is not attempted on a
                    // transaction that has already ended.
                    if (transaction.IsActive)
                    {
                        transaction.Commit();
                    }
                }
                else
                {
                    // On a recorded error every Save made during processing is undone, including
                    // child rows attached by ChangedToStaged, and the status is returned with its
                    // message and its ChangeStatus as the processing step left them.
                    if (transaction.IsActive)
                    {
                        transaction.Rollback();
                    }
                }
            }
            catch (Exception e)
            {
                // Reached for any exception from processing, saving or committing; the rollback
                // comes first so no partial change is kept.
                if (transaction.IsActive)
                {
                    transaction.Rollback();
                }

                // ChangeStatus is forced back to Errored here because the processing step may
                // already have set Processed or Unprocessed before the exception.
                statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                // The message starts with the employee code and the innermost exception message
                // found by GetMostInnerException, followed by a newline and then the full ToString
                // of the outer exception, stack trace included.
                statusUpdate.ErrorMessage = $"Emp Code: {changeEmployee.EmpCode}: {GetMostInnerException(e).Message}\n";
                statusUpdate.ErrorMessage += e.ToString();
            }

            // Ensure less than 500 chars
            if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage) && statusUpdate.ErrorMessage.Length > 500)
            {
                // Keeps the first 500 characters of any message, from validation or from an
                // exception; for example a 1,240-character message is cut to characters 0 through
                // 499 and the rest is dropped.
                statusUpdate.ErrorMessage = statusUpdate.ErrorMessage.Substring(0, 500);
            }

            return statusUpdate;
        }

        /// <summary>
        /// Walks the InnerException chain to its last link: for A wrapping B wrapping C it returns
        /// C, and an exception with no inner exception is returned as is. e must not be null, since
        /// InnerException is read on it.
        /// </summary>
        private Exception GetMostInnerException(Exception e)
        {
            var ex = e;
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return ex;
        }

        /// <summary>
        /// Adds an error when a detail row's AnnualisedAnniversaryDate falls before one year after
        /// the hire date. A new starter's hire date comes from the request; for other change types
        /// it is read from the employee table by EmpCode. Only the first offending row is named,
        /// and ChangeStatus is not changed here.
        /// </summary>
        private void ValidateAnniversaryDate(ChangeEmployeeView changed, ChangeEmployeeStatusUpdateView status)
        {
            // No check and no database query runs unless at least one detail row carries an
            // anniversary date.
            var hasAnniversaryDate = changed.ChangeEmployeeDetailView.Any(c => c.AnnualisedAnniversaryDate.HasValue);

            if (hasAnniversaryDate)
            {
                DateTime? hiredDate = null;

                // ChangeType arrives as text and is compared with the enum member's name, so the
                // comparison is exact and case-sensitive.
                if (changed.ChangeType == EmployeeEnums.EChangeType.NewStarter.ToString())
                {
                    hiredDate = changed.HiredDate;
                }
                else
                {
                    // Raw SQL against dbo._iptblEmployee, with EmpCode passed as a bound parameter
                    // rather than joined into the query text.
                    hiredDate = _session.CreateSQLQuery("select dHiredDate from dbo._iptblEmployee where cEmpCode = :empCode")
                        .SetParameter("empCode", changed.EmpCode).UniqueResult<DateTime>();
                }

                if (hiredDate.HasValue)
                {
                    // The threshold is the hire date plus one calendar year: with hire date H, an
                    // anniversary one day before H plus one year fails and one on that date
                    // passes. AddYears moves 29 February to 28 February. Rows with no anniversary
                    // date never match, because a lifted comparison with null is false.
                    var invalidDetail = changed.ChangeEmployeeDetailView.FirstOrDefault(c =>
                            c.AnnualisedAnniversaryDate < hiredDate.Value.AddYears(1));

                    if (invalidDetail != null)
                    {
                        // The text includes the offending date as formatted by the current
                        // culture.
                        status.AddError($"AnnualisedAnniversaryDate {invalidDetail.AnnualisedAnniversaryDate} is invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the version through Helper inside a short transaction on the main session,
        /// committing on success. On any exception it rolls back and rethrows with a bare throw,
        /// which keeps the original stack trace for the caller.
        /// </summary>
        public string GetValbedorVersion()
        {
            var transaction = _session.BeginTransaction();
            try
            {
                var version = Helper.GetValbedorVersion(_session);
                if (transaction.IsActive)
                {
                    transaction.Commit();
                }

                return version;
            }
            catch
            {
                if (transaction.IsActive)
                {
                    transaction.Rollback();
                }

                throw;
            }
        }

        /// <summary>
        /// Clears APIChangedByValbedor on the staged row with the given API change id, which takes
        /// that row out of the Changed filter of GetChangeEmployeeStatusUpdateList. The query does
        /// not filter on Source, so rows from any import source can match. Success gives an empty
        /// ErrorMessage; ChangeStatus is set only when an exception is caught.
        /// </summary>
        public ChangeEmployeeStatusUpdateView ResetChangedByValbedorFlag(int apiChangeEmployeeId)
        {
            var statusUpdate = new ChangeEmployeeStatusUpdateView();

            var transaction = _session.BeginTransaction();

            try
            {
                StagedEmployee item = null;
                // All matching rows are loaded and the first is taken; no ordering is applied, so
                // when several rows share the id, which one is updated depends on the database.
                var stagedEmployees = _session.Query<StagedEmployee>().Where(ie => ie.APIChangeEmployeeID == apiChangeEmployeeId).ToList();
                if (stagedEmployees.Any())
                {
                    item = stagedEmployees.FirstOrDefault();
                }

                if (item == null)
                {
                    // A missing row is reported only through ErrorMessage, with ChangeStatus left
                    // null; the exception path below also sets Errored.
                    statusUpdate.ErrorMessage = $"StagedEmployee {apiChangeEmployeeId} does not exist";
                    if (transaction.IsActive)
                    {
                        transaction.Rollback();
                    }
                }
                else
                {
                    item.APIChangedByValbedor = false;

                    // The entity was loaded by this session, so the flag change is written when
                    // Commit flushes the session.
                    _session.Save(item);

                    if (transaction.IsActive)
                    {
                        transaction.Commit();
                    }

                    // An empty string, not null, marks success, so callers testing with
                    // IsNullOrEmpty treat it as no error.
                    statusUpdate.ErrorMessage = "";
                }
            }
            catch (Exception e)
            {
                if (transaction.IsActive)
                {
                    transaction.Rollback();
                }

                statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                statusUpdate.ErrorMessage = e.ToString();
            }

            return statusUpdate;
        }

        /// <summary>
        /// Applies a change straight to the Employee row when one exists, saves a staged copy
        /// marked as implemented, and reports Processed. With no employee but a pending new starter
        /// staged under the same code, the change is queued as another staged row and reported
        /// Unprocessed. Every other case ends with an error. It never commits; the caller's
        /// transaction decides.
        /// </summary>
        public void ProcessImmediateUpdates(ISession session, ChangeEmployeeView changeEmployee, StagedEmployee stagedEmployee, ChangeEmployeeStatusUpdateView statusUpdate)
        {
            // Validate the data first
            if (!ChangeEmpImmedValidate(session, changeEmployee, statusUpdate))
                return;

            // Employee is looked up through _session rather than the session parameter; from
            // ProcessChangeEmployee both refer to the same session.
            Employee employee = null;
            var employees = _session.Query<Employee>().Where(ie => ie.EmpCode == changeEmployee.EmpCode).ToList();
            if (employees.Any())
            {
                employee = employees.FirstOrDefault();
            }

            if (employee == null)
            {
                // Employee does not exist

                //Check for unapplied/unsuppressed New Starter
                if (_session.Query<StagedEmployee>().Where(ie => ie.EmpCode == changeEmployee.EmpCode && ie.ChangeType == (int)EmployeeEnums.EChangeType.NewStarter && ie.SuppressDate == null && ie.APIRejectedTimeStamp == null).ToList().Any())
                {
                    // A pending new starter counts only when both its SuppressDate and
                    // APIRejectedTimeStamp are null; ImplementTimeStamp is not looked at in this
                    // test. The change is saved as a separate staged row rather than edited into
                    // that starter's row.
                    var mergeEmployee = new StagedEmployee();
                    ChangedToStaged(changeEmployee, mergeEmployee, statusUpdate);

                    if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                    {
                        session.Save(mergeEmployee);
                        if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                        {
                            statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Unprocessed.ToString();
                            return;
                        }
                    }
                    else if (statusUpdate.ChangeStatus != EmployeeEnums.EChangeStatus.Ready.ToString())
                    {
                        // Reached when mapping recorded an error: a status already set to Ready is
                        // kept, and any other status becomes Errored. In both cases ErrorMessage
                        // is non-empty, so ProcessChangeEmployee rolls back.
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return;
                    }
                }
                else
                {
                    // Neither an employee nor a pending new starter exists for the code, so there
                    // is nothing the change could apply to.
                    statusUpdate.ErrorMessage = $"EmployeeCode {changeEmployee.EmpCode} does not exist";
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return;
                }
            }
            else
            {
                // Employee exists, update changed values

                ChangedToImmediate(changeEmployee, employee, statusUpdate);

                // ChangedToImmediate first resets ErrorMessage to an empty string and then appends
                // one message per unknown lookup code, so this test sees only errors from that
                // mapping.
                if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                {
                    // The same request is also mapped onto the fresh staged entity passed in from
                    // ProcessChangeEmployee, so the direct edit also leaves a staged row.
                    ChangedToStaged(changeEmployee, stagedEmployee, statusUpdate);
                    if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                    {
                        // Setting ImplementTimeStamp marks the staged row as already applied, so
                        // the Processed and Implemented filters list it and the Outstanding filter
                        // skips it. This uses local time, while the status times in
                        // ProcessChangeEmployee are UTC.
                        stagedEmployee.ImplementTimeStamp = DateTime.Now;
                        // Both saves join the caller's transaction and become lasting only if
                        // ProcessChangeEmployee commits.
                        session.Save(employee);
                        session.Save(stagedEmployee);
                        if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                        {
                            statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Processed.ToString();
                            return;
                        }
                    }
                }
                else if (statusUpdate.ChangeStatus != EmployeeEnums.EChangeStatus.Ready.ToString())
                {
                    // Same rule as the new-starter branch: a Ready status is kept, any other
                    // becomes Errored, and the method then ends without saving anything.
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }
        }

        /// <summary>
        /// Runs duplicate checks, then maps the request onto stagedEmployee; it never saves,
        /// leaving that to the caller when ErrorMessage stays empty. A new starter is rejected when
        /// its code already exists in the employee table or as a pending staged new starter, or
        /// when its reference number already matches a staged row. For the Web API source a
        /// ChangeEmployeeId that is already staged is rejected.
        /// </summary>
        public void ProcessStagedUpdates(ISession session, ChangeEmployeeView changeEmployee, StagedEmployee stagedEmployee, ChangeEmployeeStatusUpdateView statusUpdate)
        {
            // Both duplicate checks apply only to new starters, and the EmpCode test takes
            // priority: the reference number is checked only when EmpCode is null or empty.
            if (changeEmployee.ChangeType == EmployeeEnums.EChangeType.NewStarter.ToString())
            {
                // new starter
                if (!string.IsNullOrEmpty(changeEmployee.EmpCode))
                {
                    // single processing
                    var existingCount = _session.CreateSQLQuery("select 1 as Cnt from dbo._iptblEmployee where cEmpCode = :empCode")
                                           .AddScalar("Cnt", NHibernate.NHibernateUtil.Int32)
                                           .SetParameter("empCode", changeEmployee.EmpCode).List().Count;

                    // The query returns one row for each employee with this code, so any count
                    // above zero means the code is already taken.
                    if (existingCount > 0)
                    {
                        statusUpdate.ErrorMessage = "Employee already exists in Employee Table";
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return;
                    }

                    //Check for another un-applied/non-suppressed New Starter with this code already in staged
                    if (_session.Query<StagedEmployee>().Where(se =>
                                    se.EmpCode == changeEmployee.EmpCode
                                    && se.APIRejectedTimeStamp == null
                                    && se.ImplementTimeStamp == null
                                    && se.ChangeType == (int)EmployeeEnums.EChangeType.NewStarter
                                    ).ToList().Any())
                    {
                        // A staged new starter blocks the code only while it is neither rejected
                        // nor implemented; a suppressed row that was never implemented still
                        // blocks it.
                        statusUpdate.ErrorMessage = "Employee already exists in Staged Table";
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return;
                    }
                }
                else if (!string.IsNullOrEmpty(changeEmployee.ReferenceNumber))
                {
                    // The reference number is set on the entity before the lookup, because the
                    // lookup reads it from the entity; ChangedToStaged later copies the same value
                    // again.
                    stagedEmployee.ReferenceNumber = changeEmployee.ReferenceNumber;
                    // reference number processing
                    var employee = Helper.GetStagedEmployeeByReferenceNumber(session, stagedEmployee.ReferenceNumber);
                    // Any element in the returned collection counts as a match and stops the
                    // request.
                    if (employee.Any())
                    {
                        statusUpdate.ErrorMessage = "This new starter already exists in Staged Table";
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return;
                    }
                }
            }

            //Check for multiple calls with a matching ChangeEmployeeID
            StagedEmployee matchirggStagedEmployee = null;
            // The extra null test keeps a request without an id from matching rows that were
            // stored without one. This check runs for every change type, new starters included.
            var matchingStagedChangeEmployees = _session.Query<StagedEmployee>().Where(se => se.APIChangeEmployeeID == changeEmployee.ChangeEmployeeId && se.Source == _importSource && se.APIChangeEmployeeID != null).ToList();
            if (matchingStagedChangeEmployees.Any())
            {
                matchirggStagedEmployee = matchingStagedChangeEmployees.FirstOrDefault();
            }
            // Repeated ids block a request only when the manager's source is the Web API source;
            // for any other source the same id is staged again.
            if (matchirggStagedEmployee != null && _importSource == Constants.WebApiSource)
            {
                // Both branches reject the request; they differ only in the message, which names
                // the stored EmpCode when it differs from the request's code.
                if(matchirggStagedEmployee.EmpCode != changeEmployee.EmpCode)
                {
                    statusUpdate.ErrorMessage = $"ChangeEmployeeID {matchirggStagedEmployee.APIChangeEmployeeID} already exists and has a different EmpCode ({matchirggStagedEmployee.EmpCode})";
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return;
                }

                statusUpdate.ErrorMessage = $"ChangeEmployeeID {changeEmployee.ChangeEmployeeId} already exists and cannot be submitted again";
                statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                return;
            }

            // Any error raised while mapping is left on statusUpdate for ProcessChangeEmployee to
            // test before it saves.
            ChangedToStaged(changeEmployee, stagedEmployee, statusUpdate);
        }

        /// <summary>
        /// Returns one status per staged row of this manager's source that matches the filter; id
        /// is read only by ById and FromId. A filter value that no case handles yields an empty
        /// list rather than an error.
        /// </summary>
        public IEnumerable<ChangeEmployeeStatusUpdateView> GetChangeEmployeeStatusUpdateList(Enums.GetStagedEmployeeFilters by, int id)
        {
            var statusUpdates = new List<ChangeEmployeeStatusUpdateView>();

            // Get the employee list
            IList<StagedEmployee> items = null;

            switch (by)
            {
                case Enums.GetStagedEmployeeFilters.All:
                    // All: rows with a positive API change id, so rows stored with id 0 or no id
                    // are left out.
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.APIChangeEmployeeID > 0).ToList();
                    break;
                // Changed: rows with a positive API id and APIChangedByValbedor set that have
                // reached an end state (implemented, suppressed or rejected).
                // ResetChangedByValbedorFlag clears the flag and takes a row out of this set.
                case Enums.GetStagedEmployeeFilters.Changed:
                    // Changed by valbedor
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && (se.APIChangeEmployeeID > 0 && se.APIChangedByValbedor) && (se.ImplementTimeStamp != null || se.SuppressDate != null || se.APIRejectedTimeStamp != null)).ToList();
                    break;
                // Processed: any row in one of the three end states, whatever its API change id.
                case Enums.GetStagedEmployeeFilters.Processed:
                    // Complete
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && (se.ImplementTimeStamp != null || se.SuppressDate != null || se.APIRejectedTimeStamp != null)).ToList();
                    break;
                case Enums.GetStagedEmployeeFilters.Implemented:
                    // Implemented
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.ImplementTimeStamp != null).ToList();
                    break;
                case Enums.GetStagedEmployeeFilters.Rejected:
                    // Rejected
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.APIRejectedTimeStamp != null).ToList();
                    break;
                case Enums.GetStagedEmployeeFilters.Suppressed:
                    // Suppressed
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.SuppressDate != null).ToList();
                    break;
                // Errored here means rows whose API change id is exactly 0, not rows with a
                // rejection timestamp; those come under Rejected.
                case Enums.GetStagedEmployeeFilters.Errored:
                    // Errored
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.APIChangeEmployeeID == 0).ToList();
                    break;
                // Outstanding: rows neither implemented nor suppressed; APIRejectedTimeStamp is
                // not tested, so a rejected row that is neither still appears.
                case Enums.GetStagedEmployeeFilters.Outstanding:
                    //Outstanding
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.ImplementTimeStamp == null && se.SuppressDate == null).ToList();
                    break;
                case Enums.GetStagedEmployeeFilters.ById:
                    // Base on changeEmployeeId
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.APIChangeEmployeeID == id).ToList();
                    break;
                // FromId is exclusive: id 100 returns rows with API ids 101 and up, which suits
                // paging after the last id seen.
                case Enums.GetStagedEmployeeFilters.FromId:
                    // From changeEmployeeId base 
                    items = _session.Query<StagedEmployee>().Where(se => se.Source == _importSource && se.APIChangeEmployeeID > id).ToList();
                    break;
                default:
                    break;
            }

            // items stays null only when the switch fell through to default.
            if (items == null)
            {
                return statusUpdates;
            }

            foreach (var item in items)
            {
                // Rows without an API change id are reported with id 0.
                var update = new ChangeEmployeeStatusUpdateView
                {
                    ChangeEmployeeId = item.APIChangeEmployeeID ?? 0,
                    EmpCode = item.EmpCode
                };

                // Work out changeStatus and statusDate                
                if (item.ImplementTimeStamp != null)
                {
                    // Processed
                    update.ChangeStatusDateTime = item.ImplementTimeStamp;
                    // The end states are tested in the order implemented, rejected, suppressed, so
                    // a row with both ImplementTimeStamp and SuppressDate reports Processed.
                    // ChangeStatusDate keeps only the date part; GetValueOrDefault never gives the
                    // default here, since null was already ruled out.
                    update.ChangeStatusDate = item.ImplementTimeStamp.GetValueOrDefault().Date;
                    update.ChangeStatus = EmployeeEnums.EChangeStatus.Processed.ToString();
                }
                else if (item.APIRejectedTimeStamp != null)
                {
                    // Errored
                    update.ChangeStatusDateTime = item.APIRejectedTimeStamp;
                    update.ChangeStatusDate = item.APIRejectedTimeStamp.GetValueOrDefault().Date;
                    // A rejection timestamp is reported as Errored, with that timestamp as the
                    // status time.
                    update.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
                else if (item.SuppressDate != null)
                {
                    // Suppressed
                    update.ChangeStatusDateTime = item.SuppressDate;
                    update.ChangeStatusDate = item.SuppressDate.GetValueOrDefault().Date;
                    update.ChangeStatus = EmployeeEnums.EChangeStatus.Suppressed.ToString();
                }

                // A row in none of the three states, such as an outstanding one, is still added,
                // with ChangeStatus and both dates left unset.
                statusUpdates.Add(update);
            }

            return statusUpdates;
        }

        /// <summary>
        /// The three overloads differ only in the type and code filters they pass, using empty
        /// strings for the ones they omit; the final false argument is the same in each.
        /// </summary>
        public IEnumerable<LookupView> GetLookupsList()
        {
            return Helper.GetLookupList(_commonSession, _session, string.Empty, string.Empty, false);
        }

        public IEnumerable<LookupView> GetLookupsList(string type)
        {
            return Helper.GetLookupList(_commonSession, _session, type, string.Empty, false);
        }

        public IEnumerable<LookupView> GetLookupsList(string type, string code)
        {
            return Helper.GetLookupList(_commonSession, _session, type, code, false);
        }

        /// <summary>
        /// Both GetEmployee overloads pass the lookup, by numeric id or by code, to Helper with the
        /// main session.
        /// </summary>
        public Employee GetEmployee(int employeeId)
        {
            return Helper.GetEmployee(_session, employeeId);
        }

        public Employee GetEmployee(string code)
        {
            return Helper.GetEmployee(_session, code);
        }

        /// <summary>
        /// Returns the highest API change id among this source's staged rows, or 0 when there is
        /// none.
        /// </summary>
        public int GetMaxApiChangeEmployeeId()
        {
            // Max over a nullable column gives null for an empty set or when every id is null, and
            // the HasValue test below turns that into 0.
            var maxChangeEmployeeId = _session.Query<StagedEmployee>().Where(x => x.Source == _importSource)
                .Max(x => x.APIChangeEmployeeID);

            if (maxChangeEmployeeId.HasValue)
            {
                return maxChangeEmployeeId.Value;
            }

            return 0;
        }

        /// <summary>
        /// Copies a request onto a staged row field by field, only where the request supplies a
        /// value, so null fields keep what the entity already holds. Some values are converted:
        /// enum-like text through ToValbedor, the change type through Helper.ConvertChangeType,
        /// user-defined fields to XML. It then clears the end-state markers, stamps creation time
        /// and source, adds child rows, and flattens detail rows onto the parent.
        /// </summary>
        public void ChangedToStaged(ChangeEmployeeView changed, StagedEmployee staged, ChangeEmployeeStatusUpdateView status)
        {
            if (changed.ChangeEmployeeId.HasValue)
            {
                staged.APIChangeEmployeeID = changed.ChangeEmployeeId;
            }

            // This field is skipped when empty as well as when null, while the plain string fields
            // below copy an empty string and so blank the stored value.
            if (!string.IsNullOrEmpty(changed.AboriginalTorresStrait))
            {
                staged.AboriginalTorresStrait = changed.AboriginalTorresStrait.ToValbedor<EmployeeEnums.EAboriginalTorresStrait>();
            }

            if (changed.Street != null)
            {
                staged.Address1 = changed.Street;
            }

            if (changed.SuburbCity != null)
            {
                staged.Address2 = changed.SuburbCity;
            }

            if (changed.Country != null)
            {
                staged.Country = changed.Country;
            }

            if (changed.DefaultEmail != null)
            {
                staged.DefaultEmail = changed.DefaultEmail;
            }

            if (changed.EmpCode != null)
            {
                staged.EmpCode = changed.EmpCode;
            }

            if (changed.FirstName != null)
            {
                staged.FirstName = changed.FirstName;
            }

            if (changed.Gender != null)
            {
                staged.Gender = changed.Gender;
            }

            if (changed.JobClassification != null)
            {
                staged.JobClassification = changed.JobClassification;
            }

            if (changed.WorkersCompCode != null)
            {
                staged.WorkmansComp = changed.WorkersCompCode;
            }

            if (changed.Location != null)
            {
                staged.Location = changed.Location;
            }

            if (changed.MaritalStatus != null)
            {
                staged.MaritalStatus = changed.MaritalStatus;
            }

            if (changed.PayPoint != null)
            {
                staged.PayPoint = changed.PayPoint;
            }

            if (changed.PayrollCompany != null)
            {
                staged.PayrollCompany = changed.PayrollCompany;
            }

            if (changed.PayFrequency != null)
            {
                staged.PaymentFrequency = changed.PayFrequency;
            }

            if (changed.PaymentMethod != null)
            {
                // Payment method text is converted with ToValbedor rather than copied, as is
                // AboriginalTorresStrait above.
                staged.PayMethod = changed.PaymentMethod.ToValbedor<EmployeeEnums.EPaymentMethod>();
            }

            if (changed.PostalStreet != null)
            {
                staged.PostalAdd1 = changed.PostalStreet;
            }

            if (changed.PostalSuburbCity != null)
            {
                staged.PostalAdd2 = changed.PostalSuburbCity;
            }

            if (changed.PostalCountry != null)
            {
                staged.PostalCountry = changed.PostalCountry;
            }

            if (changed.PostalPostcode != null)
            {
                staged.PostalPostalCode = changed.PostalPostcode;
            }

            if (changed.PostalState != null)
            {
                staged.PostalState = changed.PostalState;
            }

            if (changed.Postcode != null)
            {
                staged.PostCode = changed.Postcode;
            }

            if (changed.State != null)
            {
                staged.State = changed.State;
            }

            if (changed.Surname != null)
            {
                staged.Surname = changed.Surname;
            }

            if (changed.Telephone1 != null)
            {
                staged.Telephone1 = changed.Telephone1;
            }

            if (changed.Telephone2 != null)
            {
                staged.Telephone2 = changed.Telephone2;
            }

            if (changed.Title != null)
            {
                staged.Title = changed.Title;
            }

            if (!string.IsNullOrEmpty(changed.UserDefinedFields))
            {
                // Skipped for null or empty text; the status object is passed along with the
                // session to the conversion.
                staged.UserDefinedValuesXML = Helper.ConvertToXml(_session, changed.UserDefinedFields, status);
            }

            // Set on every call with local time, and the suppression, rejection and error fields
            // are cleared, so the row starts out outstanding whatever the entity held before.
            staged.CreateTimeStamp = DateTime.Now;
            staged.SuppressDate = null;
            staged.APIRejectedTimeStamp = null;
            staged.APIErrorMessage = null;



            // Optional
            if (changed.EffectiveDate.HasValue)
            {
                staged.EffectiveDate = changed.EffectiveDate;
            }

            if (changed.HiredDate.HasValue)
            {
                staged.HiredDate = changed.HiredDate;
            }

            if (changed.DateOfBirth.HasValue)
            {
                staged.DateOfBirth = changed.DateOfBirth;
            }

            if (changed.ChangeType != null)
            {
                // The text change type is turned into the stored number here; the negative test
                // below depends on this conversion.
                staged.ChangeType = Helper.ConvertChangeType(changed.ChangeType);
            }

            if (changed.MiddleName != null)
            {
                staged.MiddleName = changed.MiddleName;
            }

            if (changed.PreferredName != null)
            {
                staged.PreferredName = changed.PreferredName;
            }

            // A negative ChangeType is reported as an invalid change type, and returning here
            // skips the source, user fields, child rows and details. When the request had no
            // ChangeType, the value already on the entity decides this test.
            if (staged.ChangeType < 0)
            {
                status.AddError($"ChangeType {changed.ChangeType} is invalid");
                status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                return;
            }

            /////////////////
            // Setup
            staged.Source = _importSource;

            // OnBoarding is copied only when supplied, so a request without it keeps the entity's
            // value.
            if (changed.OnBoarding.HasValue)
            {
                staged.OnBoarding = changed.OnBoarding;
            }

            // reference number processing
            if (!string.IsNullOrEmpty(changed.ReferenceNumber))
            {
                staged.ReferenceNumber = changed.ReferenceNumber;
            }

            if (changed.Comment != null)
            {
                staged.Comment = changed.Comment;
            }

            // The three API user fields are assigned unconditionally, so a null in the request
            // clears them, unlike the guarded copies above.
            staged.APIUserTypeName = changed.UserType;
            staged.APIUserId = changed.UserId;
            staged.APIUserDescription = changed.UserName;

            if (changed.ChangeEmployeeId.HasValue)
            {
                staged.APIChangeEmployeeID = changed.ChangeEmployeeId;
            }
            ////////////////////

            // add rates
            foreach (var item in changed.ChangeEmployeeAddRateView)
            {
                // Each child list is walked in request order: a fresh child entity is filled by
                // the matching overload and attached through the parent's AddTo method. Every
                // child list must be non-null, because foreach over null throws, which
                // ProcessChangeEmployee would catch.
                var rate = new StagedEmployeeAddRates();

                ChangedToStaged(item, rate, status);

                staged.AddToAddRates(rate);
            }

            // add deds
            foreach (var aritem in changed.ChangeEmployeeAddDedView)
            {
                var arded = new StagedEmployeeAddsDeds();

                ChangedToStaged(aritem, arded, status);

                staged.AddToAddsDeds(arded);
            }

            // bank
            foreach (var bitem in changed.ChangeEmployeeBankView)
            {
                var bank = new StagedEmployeeBank();

                ChangedToStaged(bitem, bank, status);

                staged.AddToBanks(bank);
            }

            // leave
            foreach (var litem in changed.ChangeEmployeeLeaveView)
            {
                var leave = new StagedEmployeeLeave();

                ChangedToStaged(litem, leave, status);

                staged.AddToLeave(leave);
            }

            // super
            foreach (var sitem in changed.ChangeEmployeeSuperContView)
            {
                var super = new StagedEmployeeSuper();

                ChangedToStaged(sitem, super, status);

                staged.AddToSuper(super);
            }

            //Validation to check if the annualised anniversary date is valid
            ValidateAnniversaryDate(changed, status);

            // details
            foreach (var ditem in changed.ChangeEmployeeDetailView)
            {
                // The anniversary check runs just before this loop and reads the request, not the
                // entity. Every detail row writes onto the same parent entity, so with several
                // rows a later non-null value overwrites an earlier one.
                ChangedDetailToStaged(ditem, staged, status);
            }
        }

        /// <summary>
        /// Writes a request onto an existing Employee, turning coded fields into lookup ids through
        /// Helper.GetLookupIdByCode and appending an unknown-code message for each id that comes
        /// back negative. ErrorMessage is reset first, so earlier text on the status is discarded.
        /// No child rows, change type or timestamps are set here.
        /// </summary>
        public void ChangedToImmediate(ChangeEmployeeView changed, Employee immediate, ChangeEmployeeStatusUpdateView status)
        {
            status.ErrorMessage = string.Empty;
            int localValbedorLookupId;

            if (changed.AboriginalTorresStrait != null)
            {
                immediate.AboriginalTorresStrait = Helper.GetLookupIdByCode(_session, "Aboriginal", changed.AboriginalTorresStrait);

                localValbedorLookupId = immediate.AboriginalTorresStrait ?? 0;

                // A null lookup result is folded to 0 and passes silently; only a negative id adds
                // an error. For example -1 adds "Unknown Aboriginal code: X", while null or 5 add
                // nothing. Messages are appended with no separator between them.
                if ((localValbedorLookupId < 0) && (immediate.AboriginalTorresStrait != null))
                {
                    status.ErrorMessage += $"Unknown {"Aboriginal"} code: {changed.AboriginalTorresStrait}";
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }

            if (changed.Street != null)
            {
                immediate.Address1 = changed.Street;
            }

            if (changed.SuburbCity != null)
            {
                immediate.Address2 = changed.SuburbCity;
            }

            if (changed.State != null)
            {
                if (changed.State != string.Empty)
                {
                    if (changed.State != null)
                    {
                        immediate.StateID = Helper.GetLookupIdByCode(_session, "State", changed.State);
                    }

                    localValbedorLookupId = immediate.StateID ?? 0;

                    if ((localValbedorLookupId < 0) && (immediate.StateID != null))
                    {
                        status.ErrorMessage += $"Unknown {"State"} code: {changed.State}";
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    }
                }
                else
                {
                    // An empty State is stored as -1 directly with no lookup and no error message,
                    // so blanking the state does not report an unknown code.
                    immediate.StateID = -1;
                }
            }

            if (changed.Country != null)
            {
                // Each coded field below follows the same pattern as above: look up the id, fold
                // null to 0, and add an error only for a negative id.
                immediate.CountryID = Helper.GetLookupIdByCode(_session, "Country", changed.Country);

                localValbedorLookupId = immediate.CountryID ?? 0;

                if ((localValbedorLookupId < 0) && (immediate.CountryID != null))
                {
                    status.ErrorMessage += $"Unknown {"Country"} code: {changed.Country}";
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }

            if (changed.FirstName != null)
            {
                immediate.FirstName = changed.FirstName;
            }

            if (changed.MiddleName != null)
            {
                immediate.MiddleName = changed.MiddleName;
            }

            if (changed.PreferredName != null)
            {
                immediate.PreferredName = changed.PreferredName;
            }

            if (changed.Gender != null)
            {
                immediate.GenderID = Helper.GetLookupIdByCode(_session, "Gender", changed.Gender);

                localValbedorLookupId = immediate.GenderID ?? 0;

                if ((localValbedorLookupId < 0) && (immediate.GenderID != null))
                {
                    status.ErrorMessage += $"Unknown {"Gender"} code: {changed.Gender}";
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }

            if (changed.JobClassification != null)
            {
                immediate.JobClassificationID = Helper.GetLookupIdByCode(_session, "JobClassification", changed.JobClassification);

                localValbedorLookupId = immediate.JobClassificationID ?? 0;

                if ((localValbedorLookupId < 0) && (immediate.JobClassificationID != null))
                {
                    status.ErrorMessage += $"Unknown {"JobClassification"} code: {changed.JobClassification}";
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }

            if (changed.MaritalStatus != null)
            {
                immediate.MaritalStatusID = Helper.GetLookupIdByCode(_session, "MaritalStatus", changed.MaritalStatus);

                localValbedorLookupId = immediate.MaritalStatusID ?? 0;

                if ((localValbedorLookupId < 0) && (immediate.MaritalStatusID != null))
                {
                    status.ErrorMessage += $"Unknown {"MaritalStatus"} code: {changed.MaritalStatus}";
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }

            if (changed.PostalStreet != null)
            {
                immediate.PostalAdd1 = changed.PostalStreet;
            }

            if (changed.PostalSuburbCity != null)
            {
                immediate.PostalAdd2 = changed.PostalSuburbCity;
            }

            if (changed.PostalCountry != null)
            {
                // The postal country is looked up in the same "Country" list as the residential
                // country, with its own message.
                immediate.PostalCountryID = Helper.GetLookupIdByCode(_session, "Country", changed.PostalCountry);

                localValbedorLookupId = immediate.PostalCountryID ?? 0;

                if ((localValbedorLookupId < 0) && (immediate.PostalCountryID != null))
                {
                    status.ErrorMessage += $"Unknown {"Country"} code: {changed.PostalCountry}";
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }

            if (changed.PostalPostcode != null)
            {
                immediate.PostalPostalCode = changed.PostalPostcode;
            }

            if (changed.PostalState != null)
            {
                if (changed.PostalState != string.Empty)
                {
                    immediate.PostalStateID = Helper.GetLookupIdByCode(_session, "State", changed.PostalState);

                    localValbedorLookupId = immediate.PostalStateID ?? 0;

                    if ((localValbedorLookupId < 0) && (immediate.PostalStateID != null))
                    {
                        status.ErrorMessage += $"Unknown Postal {"State"} code: {changed.PostalState}";
                        status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    }
                }
                else
                {
                    // As with State, an empty postal state is stored as -1 without a lookup or an
                    // error.
                    immediate.PostalStateID = -1;
                }
            }

            if (changed.Postcode != null)
            {
                immediate.PostCode = changed.Postcode;
            }

            if (changed.Surname != null)
            {
                immediate.Surname = changed.Surname;
            }

            if (changed.Telephone1 != null)
            {
                immediate.Telephone1 = changed.Telephone1;
            }

            if (changed.Telephone2 != null)
            {
                immediate.Telephone2 = changed.Telephone2;
            }

            if (changed.Title != null)
            {
                // Title is stored as a lookup id, so the request carries the title's code, not its
                // display text.
                immediate.TitleID = Helper.GetLookupIdByCode(_session, "Title", changed.Title);

                localValbedorLookupId = immediate.TitleID ?? 0;

                if ((localValbedorLookupId < 0) && (immediate.TitleID != null))
                {
                    status.ErrorMessage += $"Unknown {"Title"} code: {changed.Title}";
                    status.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                }
            }

            if (changed.HiredDate.HasValue)
            {
                immediate.HiredDate = changed.HiredDate;
            }

            if (changed.DateOfBirth.HasValue)
            {
                immediate.DateOfBirth = changed.DateOfBirth;
            }

            // Only a non-empty DefaultEmail triggers the update, so an empty string leaves the
            // stored email untouched.
            if (!string.IsNullOrEmpty(changed.DefaultEmail))
            {
                var defaultEmailUsedForPayslips = false;
                if (changed.DefaultEmailUsedForPayslips.HasValue)
                {
                    defaultEmailUsedForPayslips = changed.DefaultEmailUsedForPayslips.Value;
                }

                // The payslip flag defaults to false when not supplied; Helper receives the
                // request's EmpCode, and its return value is stored as the employee's
                // DefaultEmail.
                immediate.DefaultEmail = Helper.UpdateEmailGetDefaultId(_session, changed.EmpCode, changed.DefaultEmail, defaultEmailUsedForPayslips);
            }
        }

        /// <summary>
        /// Like every child mapper below, this copies only supplied values and never reads or
        /// writes the status parameter.
        /// </summary>
        public void ChangedToStaged(ChangeEmployeeAddDedView changed, StagedEmployeeAddsDeds staged, ChangeEmployeeStatusUpdateView status)
        {
            if (changed.LoadFromRegister.HasValue)
            {
                staged.LoadFromRegister = changed.LoadFromRegister.Value;
            }

            if (changed.AddDedCode != null)
            {
                staged.AddDedCode = changed.AddDedCode;
            }

            if (changed.CostAccount != null)
            {
                staged.CostAccount = changed.CostAccount;
            }

            if (changed.EmpCode != null)
            {
                staged.EmpCode = changed.EmpCode;
            }

            if (changed.MemberNumber != null)
            {
                staged.MemberNumber = changed.MemberNumber;
            }

            if (changed.Standard.HasValue)
            {
                staged.Standard = changed.Standard.Value;
            }

            if (changed.Value.HasValue)
            {
                staged.Value = changed.Value;
            }

            if (changed.ChangeType != null)
            {
                staged.ChangeType = Helper.ConvertChangeType(changed.ChangeType);
            }
        }

        /// <summary>
        /// The request's RateCode goes into the entity's Code field; the change type is converted
        /// as for the parent row.
        /// </summary>
        public void ChangedToStaged(ChangeEmployeeAddRateView changed, StagedEmployeeAddRates staged, ChangeEmployeeStatusUpdateView status)
        {
            if (changed.RateCode != null)
            {
                staged.Code = changed.RateCode;
            }

            if (changed.EmpCode != null)
            {
                staged.EmpCode = changed.EmpCode;
            }

            if (changed.Rate.HasValue)
            {
                staged.Rate = changed.Rate;
            }

            if (changed.ChangeType != null)
            {
                staged.ChangeType = Helper.ConvertChangeType(changed.ChangeType);
            }
        }

        public void ChangedToStaged(ChangeEmployeeBankView changed, StagedEmployeeBank staged, ChangeEmployeeStatusUpdateView status)
        {
            if (changed.AccountName != null)
            {
                staged.AccName = changed.AccountName;
            }

            if (changed.AccountNumber != null)
            {
                staged.AccNumber = changed.AccountNumber;
            }

            if (changed.BalanceOfPay.HasValue)
            {
                // Boolean request values are stored as "Y" or "N" text; a missing value leaves the
                // field unchanged.
                staged.BalanceofPay = changed.BalanceOfPay.Value ? "Y" : "N";
            }

            if (changed.BankBranchName != null)
            {
                staged.BankBranchName = changed.BankBranchName;
            }

            if (changed.BankName != null)
            {
                staged.BankName = changed.BankName;
            }

            if (changed.BankState != null)
            {
                staged.BankState = changed.BankState;
            }

            if (changed.BSBCode != null)
            {
                staged.BSBCode = changed.BSBCode;
            }

            if (changed.EFTCode != null)
            {
                staged.EFTCode = changed.EFTCode;
            }

            if (changed.EmpCode != null)
            {
                staged.EmpCode = changed.EmpCode;
            }

            if (changed.PayAmount.HasValue)
            {
                staged.PayAmount = changed.PayAmount;
            }

            if (changed.Order.HasValue)
            {
                staged.Order = changed.Order;
            }
        }

        /// <summary>
        /// Leave type text is converted through ToValbedor; dates and hours are copied only when
        /// supplied.
        /// </summary>
        public void ChangedToStaged(ChangeEmployeeLeaveView changed, StagedEmployeeLeave staged, ChangeEmployeeStatusUpdateView status)
        {
            if (changed.CostAccount != null)
            {
                staged.CostAccount = changed.CostAccount;
            }

            if (changed.EmpCode != null)
            {
                staged.EmpCode = changed.EmpCode;
            }

            if (changed.FirstEntitlementPeriod.HasValue)
            {
                staged.FirstEntitlementPeriod = changed.FirstEntitlementPeriod.Value ? "Y" : "N";
            }

            if (changed.LeaveCode != null)
            {
                staged.LeaveCode = changed.LeaveCode;
            }

            if (changed.LeaveLoadingClass != null)
            {
                staged.LeaveLoadingClass = changed.LeaveLoadingClass;
            }

            if (changed.LeaveType != null)
            {
                // Converted to the stored leave type code rather than copied as text.
                staged.LeaveType = changed.LeaveType.ToValbedor<EmployeeEnums.ELeaveType>();
            }

            if (changed.EntitlementDate.HasValue)
            {
                staged.EntitlementDate = changed.EntitlementDate;
            }

            if (changed.ProRataDate.HasValue)
            {
                staged.ProRataDate = changed.ProRataDate;
            }

            if (changed.EntitlementHours.HasValue)
            {
                staged.EntitlementHours = changed.EntitlementHours;
            }

            if (changed.ProRataHours.HasValue)
            {
                staged.ProRataHours = changed.ProRataHours;
            }

            if (changed.Rate.HasValue)
            {
                staged.Rate = changed.Rate;
            }

            if (changed.YTDLeaveLoading.HasValue)
            {
                staged.YTDLeaveLoading = changed.YTDLeaveLoading;
            }

            if (changed.ChangeType != null)
            {
                staged.ChangeType = Helper.ConvertChangeType(changed.ChangeType);
            }
            if (changed.NonEntMonths.HasValue)
            {
                staged.NonEntMonths = changed.NonEntMonths;
            }
        }

        /// <summary>
        /// Maps one superannuation contribution; ContributionCode and ContributionType are always
        /// assigned, while every other field is copied only when supplied.
        /// </summary>
        public void ChangedToStaged(ChangeEmployeeSuperContView changed, StagedEmployeeSuper staged, ChangeEmployeeStatusUpdateView status)
        {
            if (changed.AccountName != null)
            {
                staged.AccountName = changed.AccountName;
            }

            if (changed.CategoryCode != null)
            {
                staged.CategoryCode = changed.CategoryCode;
            }

            // no enum, failsafe
            staged.ContributionCode = changed.ContributionCode ?? string.Empty;

            // A missing contribution type becomes an empty string, as ContributionCode does above,
            // so neither column is left holding a previous value.
            if (changed.ContributionType != null)
            {
                staged.ContributionType = changed.ContributionType.ToValbedor<EmployeeEnums.ESuperContributionType>();
            }
            else
            {
                staged.ContributionType = string.Empty;
            }

            if (changed.CostAccount != null)
            {
                staged.CostAccount = changed.CostAccount;
            }

            if (changed.EmpCode != null)
            {
                staged.EmpCode = changed.EmpCode;
            }

            if (changed.FundCode != null)
            {
                staged.FundCode = changed.FundCode;
            }

            if (changed.MembershipNumber != null)
            {
                staged.MembershipNumber = changed.MembershipNumber;
            }

            if (changed.IsPrimaryContribution.HasValue)
            {
                // The primary-contribution flag is stored as "Y" or "N".
                staged.PrimaryContribution = changed.IsPrimaryContribution.Value ? "Y" : "N";
            }

            if (changed.DateJoined.HasValue)
            {
                staged.DateJoined = changed.DateJoined.Value;
            }

            if (changed.Allocation.HasValue)
            {
                staged.Allocation = changed.Allocation.Value;
            }

            if (changed.SalaryForSuper.HasValue)
            {
                staged.SuperSalary = changed.SalaryForSuper.Value;
            }

            if (changed.ContributionAmount.HasValue)
            {
                staged.Value = changed.ContributionAmount;
            }

            if (changed.ChangeType != null)
            {
                staged.ChangeType = Helper.ConvertChangeType(changed.ChangeType);
            }

            // Optional
            if (changed.DefaultFund.HasValue)
            {
                // The optional fund details below are copied only when supplied.
                staged.DefaultFund = changed.DefaultFund.Value;
            }

            if (changed.FundABN != null)
            {
                staged.FundABN = changed.FundABN;
            }

            if (changed.FundName != null)
            {
                staged.FundName = changed.FundName;
            }

            if (changed.USI != null)
            {
                staged.USI = changed.USI;
            }

            if (changed.SMSF.HasValue)
            {
                staged.SMSF = changed.SMSF.Value;
            }

            if (changed.ESA != null)
            {
                staged.ESA = changed.ESA;
            }

            if (changed.FundBSB != null)
            {
                staged.FundBSB = changed.FundBSB;
            }

            if (changed.FundAccountNumber != null)
            {
                staged.FundAccountNumber = changed.FundAccountNumber;
            }

            if (changed.FundAddress1 != null)
            {
                staged.FundAddress1 = changed.FundAddress1;
            }

            if (changed.FundAddress2 != null)
            {
                staged.FundAddress2 = changed.FundAddress2;
            }

            if (changed.FundSuburb != null)
            {
                staged.FundSuburb = changed.FundSuburb;
            }

            if (changed.FundState != null)
            {
                staged.FundState = changed.FundState;
            }

            if (changed.FundPostcode != null)
            {
                staged.FundPostcode = changed.FundPostcode;
            }

            if (changed.FundPhone != null)
            {
                staged.FundTelephone = changed.FundPhone;
            }
        }

        /// <summary>
        /// Flattens one detail row onto the parent staged employee. Enum-like strings are mapped to
        /// short codes by explicit comparison; a value matching none of the listed names leaves the
        /// field unchanged and records no error.
        /// </summary>
        public void ChangedDetailToStaged(ChangeEmployeeDetailView changed, StagedEmployee staged, ChangeEmployeeStatusUpdateView status)
        {
            if (changed.ABN != null)
            {
                staged.ABN = changed.ABN;
            }

            if (changed.AutopayAmount.HasValue)
            {
                staged.AutoPayAmount = changed.AutopayAmount.Value;
            }

            if (changed.AutopayType != null)
            {
                // NormalHours becomes "NH" and WorkPattern becomes "WP"; the comparison with enum
                // names is case-sensitive, so "normalhours" is ignored.
                if (changed.AutopayType == EmployeeEnums.EAutopayType.NormalHours.ToString())
                {
                    staged.AutopayType = "NH";
                }
                else if (changed.AutopayType == EmployeeEnums.EAutopayType.WorkPattern.ToString())
                {
                    staged.AutopayType = "WP";
                }
            }

            if (changed.AwardCategoryCode != null)
            {
                staged.AwardCategory = changed.AwardCategoryCode;
            }

            if (changed.AwardClassificationCode != null)
            {
                staged.AwardClassification = changed.AwardClassificationCode;
            }

            if (changed.AwardCode != null)
            {
                staged.AwardCode = changed.AwardCode;
            }

            if (changed.AwardConditionGroup != null)
            {
                staged.AwardConditionGroup = changed.AwardConditionGroup;
            }

            if (changed.AwardNormalHours.HasValue)
            {
                staged.EmpAwardNormalHours = changed.AwardNormalHours;
            }

            if (changed.AwardRate.HasValue)
            {
                staged.AwardRate = changed.AwardRate;
            }

            if (changed.AwardUseThisRate.HasValue)
            {
                staged.AwardUseThisRate = changed.AwardUseThisRate;
            }

            if (changed.AwardYearlySalary.HasValue)
            {
                staged.EmpAwardYearlySalary = changed.AwardYearlySalary;
            }

            if (changed.BasisOfPayment != null)
            {
                // Basis of payment is converted with ToValbedor; earnings and payment types below
                // follow the same pattern.
                staged.BasisOfPayment = changed.BasisOfPayment.ToValbedor<EmployeeEnums.EBasisOfPayment>();
            }

            if (changed.ContractHoursCode != null)
            {
                staged.ContractHoursCode = changed.ContractHoursCode;
            }

            if (changed.DailyTaxing.HasValue)
            {
                staged.DailyTaxing = changed.DailyTaxing.Value ? "Y" : "N";
            }

            if (changed.DefaultCostAccount != null)
            {
                staged.DefaultCostAccount = changed.DefaultCostAccount;
            }

            if (changed.ServiceHoursToDate.HasValue)
            {
                staged.DateServiceHours = changed.ServiceHoursToDate;
            }

            if (changed.DoubleTimeRate.HasValue)
            {
                staged.DoubleRate = changed.DoubleTimeRate;
            }

            if (changed.EarningsType != null)
            {
                staged.EarningsType = changed.EarningsType.ToValbedor<EmployeeEnums.EEarningsType>();
            }

            if (changed.EmploymentType != null)
            {
                staged.EmploymentType = changed.EmploymentType;
            }

            if (changed.GenerateAutopay != null)
            {
                // Generate becomes "Y", Ignore "N" and SuspendedOrTerminated "S"; anything else
                // leaves the field unchanged.
                if (changed.GenerateAutopay == EmployeeEnums.EGenerateAutoPay.Generate.ToString())
                {
                    staged.GenerateAutopay = "Y";
                }
                else if (changed.GenerateAutopay == EmployeeEnums.EGenerateAutoPay.Ignore.ToString())
                {
                    staged.GenerateAutopay = "N";
                }
                else if (changed.GenerateAutopay == EmployeeEnums.EGenerateAutoPay.SuspendedOrTerminated.ToString())
                {
                    staged.GenerateAutopay = "S";
                }
            }

            if (changed.HECS.HasValue)
            {
                // Tax-related booleans from here on are stored as "Y" or "N", like the bank and
                // leave flags.
                staged.HECS = changed.HECS.Value ? "Y" : "N";
            }

            if (changed.IRDEmployeeName != null)
            {
                staged.IRDEmployeeName = changed.IRDEmployeeName;
            }

            if (changed.IsAustralianResident.HasValue)
            {
                staged.AusResident = changed.IsAustralianResident.Value ? "Y" : "N";
            }

            if (changed.MaximumPay.HasValue)
            {
                staged.MaxPayLimit = changed.MaximumPay.Value;
            }

            if (changed.MedicareClaimsReduction.HasValue)
            {
                staged.MedicareReduction = changed.MedicareClaimsReduction.Value ? "Y" : "N";
            }

            if (changed.MedicareNumberOfChildren.HasValue)
            {
                staged.NumberChildren = changed.MedicareNumberOfChildren;
            }

            if (changed.MinimumPay.HasValue)
            {
                staged.MinPayLimit = changed.MinimumPay.Value;
            }

            if (changed.NonCashBenefit.HasValue)
            {
                staged.NonCashBenefit = changed.NonCashBenefit.Value;
            }

            if (changed.NormalHours.HasValue)
            {
                staged.NormalHours = changed.NormalHours;
            }

            if (changed.NormalRate.HasValue)
            {
                staged.NormalRate = changed.NormalRate;
            }

            if (changed.NZExcludeFromEMS.HasValue)
            {
                staged.NZExcludeFromEMS = changed.NZExcludeFromEMS.Value ? "Y" : "N";
            }

            if (changed.NZSpecifySLRate.HasValue)
            {
                staged.NZSpecifySLRate = changed.NZSpecifySLRate.Value ? "Y" : "N";
            }

            if (changed.NZStudentLoan.HasValue)
            {
                staged.NZStudentLoan = changed.NZStudentLoan.Value ? "Y" : "N";
            }

            if (changed.NZStudentLoanTaxRate.HasValue)
            {
                staged.NZStudentLoanTaxRate = changed.NZStudentLoanTaxRate.Value;
            }

            if (changed.NZWithholdingTax.HasValue)
            {
                staged.NZWithholdingTax = changed.NZWithholdingTax.Value ? "Y" : "N";
            }

            if (changed.PayClass != null)
            {
                staged.PayClass = changed.PayClass;
            }

            if (changed.PaymentType != null)
            {
                staged.PaymentType = changed.PaymentType.ToValbedor<EmployeeEnums.EPaymentType>();
            }

            if (changed.RateIncreaseCode != null)
            {
                staged.RateIncreaseCode = changed.RateIncreaseCode;
            }

            if (changed.ReportableFringeBenefit.HasValue)
            {
                staged.ReportFringeBenefit = changed.ReportableFringeBenefit.Value;
            }

            if (changed.SFSS.HasValue)
            {
                staged.SFSS = changed.SFSS.Value ? "Y" : "N";
            }

            if (changed.SpecifyTaxRate.HasValue)
            {
                staged.SpecifyTaxRate = changed.SpecifyTaxRate.Value;
            }

            if (changed.TaxScaleCode != null)
            {
                staged.TaxScaleCode = changed.TaxScaleCode;
            }

            if (changed.TerminationDate.HasValue)
            {
                staged.TerminationDate = changed.TerminationDate;
            }

            if (changed.TerminationReason != null)
            {
                staged.TerminationReason = changed.TerminationReason;
            }

            if (changed.TFN != null)
            {
                staged.TFN = changed.TFN;
            }

            if (changed.TFNDateSigned.HasValue)
            {
                staged.TFNDateSigned = changed.TFNDateSigned;
            }

            if (changed.TFNForSuper != null)
            {
                // Provided becomes "Y", NotProvided "N" and Exempt "S"; other values leave the
                // field unchanged.
                if (changed.TFNForSuper == EmployeeEnums.ETfnForSuper.Provided.ToString())
                {
                    staged.TFNForSuper = "Y";
                }
                else if (changed.TFNForSuper == EmployeeEnums.ETfnForSuper.NotProvided.ToString())
                {
                    staged.TFNForSuper = "N";
                }
                else if (changed.TFNForSuper == EmployeeEnums.ETfnForSuper.Exempt.ToString())
                {
                    staged.TFNForSuper = "S";
                }
            }

            if (changed.TimeAndHalfRate.HasValue)
            {
                staged.TimeHalfRate = changed.TimeAndHalfRate;
            }

            if (changed.TotalRebates.HasValue)
            {
                staged.TotalRebates = changed.TotalRebates;
            }

            if (changed.VariationDate.HasValue)
            {
                staged.VariationDate = changed.VariationDate;
            }

            if (changed.WorkPatternCode != null)
            {
                staged.WorkPattern = changed.WorkPatternCode;
            }

            if (changed.WorkPlannerCode != null)
            {
                staged.WorkPlanner = changed.WorkPlannerCode;
            }

            if (changed.WorkPatternCycleStartDay.HasValue)
            {
                staged.WorkPatternCycleStartDay = changed.WorkPatternCycleStartDay;
            }

            if (changed.WorkPatternEffectiveFrom.HasValue)
            {
                staged.WorkPatternEffectiveFrom = changed.WorkPatternEffectiveFrom;
            }

            if (changed.YearlySalary.HasValue)
            {
                staged.YearlySalary = changed.YearlySalary;
            }

            if (changed.OtherRate.HasValue)
            {
                staged.OtherRate = changed.OtherRate;
            }

            if (changed.FamilyTaxBenefit.HasValue)
            {
                staged.FamilyTaxBenefit = changed.FamilyTaxBenefit.Value ? "Y" : "N";
            }

            if (changed.OtherRebates.HasValue)
            {
                staged.OtherRebates = changed.OtherRebates.Value ? "Y" : "N";
            }

            if (changed.OtherIncome.HasValue)
            {
                staged.OtherIncome = changed.OtherIncome.Value;
            }

            if (changed.PersonalEmail != null)
            {
                staged.PersonalEmail = changed.PersonalEmail;
            }

            if (changed.BasisOfEmployment != null)
            {
                // Basis of employment is converted by name through TypeConverter rather than
                // copied.
                staged.BasisOfEmployment = TypeConverter.GetBasisOfEmployeementCodeByName(changed.BasisOfEmployment);
            }

            if (changed.TFNPreviousSurname != null)
            {
                staged.TFNPreviousSurname = changed.TFNPreviousSurname;
            }

            if (changed.ReportingTo != null)
            {
                staged.ReportingTo = changed.ReportingTo;
            }

            if (changed.TFNTaxFree.HasValue)
            {
                staged.TFNTaxFree = changed.TFNTaxFree.Value;
            }

            if (changed.TFNTaxOffset.HasValue)
            {
                staged.TFNTaxOffset = changed.TFNTaxOffset;
            }

            if (changed.TFNPensioner.HasValue)
            { 
                staged.TFNPensioner = changed.TFNPensioner.Value;
            }

            if (changed.IsAnnualisedSalary.HasValue)
            {
                staged.IsAnnualisedSalary = changed.IsAnnualisedSalary.Value;
            }

            if (changed.AnnualisedAnniversaryDate.HasValue)
            {
                staged.AnnualisedAnniversaryDate = changed.AnnualisedAnniversaryDate.Value;
            }

            if (changed.TFNEmployeeDeclaration.HasValue)
            {
                staged.TFNEmployeeDeclaration = changed.TFNEmployeeDeclaration.Value;
            }

            if (changed.ABNPayeeDeclaration.HasValue)
            {
                staged.ABNPayeeDeclaration = changed.ABNPayeeDeclaration.Value;
            }

            if (changed.ATOConsent.HasValue)
            {
                staged.ATOConsent = changed.ATOConsent.Value;
            }

            if (changed.IsWorkingHolidayMaker.HasValue)
            {
                // WorkHoliday always takes the supplied value. Only true also sets the visa
                // country and the income type "WHM"; false leaves those two fields as they were on
                // the entity.
                staged.WorkHoliday = changed.IsWorkingHolidayMaker.Value;
                if (changed.IsWorkingHolidayMaker.Value)
                {
                    staged.Stp2Country = changed.VisaCountry;
                    staged.Stp2IncomeType = "WHM";
                }
            }
        }

        /// <summary>
        /// Error texts returned by ChangeEmpImmedValidate; PostalCountryMustBeAusMsg is also used
        /// when a postal state is given with no postal country.
        /// </summary>
        public static class StateCountryValidateErrMsg
        {
            public const string CountryBlankMsg = "The Country may not be blank.";
            public const string StateBlankMsg = "The State may not be blank.";
            public const string CountryInvalidMsg = "The Country is not valid.";
            public const string StateInvalidMsg = "The State is not valid.";
            public const string CountryMustBeAusMsg = "The Country must be set to \"Australia\" unless the State is \"OTH\".";
            public const string CountryCannotBeAusMsg = "The Country cannot be set to \"Australia\" when the State is set to \"OTH\".";
            public const string PostalCountryMustBeAusMsg = "The Postal Country must be set to \"Australia\" unless the State is \"OTH\"";
            public const string PostalCountryInvalidMsg = "The Postal Country is not valid.";
            public const string PostalStateInvalidMsg = "The Postal State is not valid.";
            public const string PostalCountryCannotBeAusMsg = "The Postal Country cannot be set to \"Australia\" when the State is set to \"OTH\".";
        }

        /// <summary>
        /// Checks the residential and postal state and country pairs for the immediate path and
        /// stops at the first failure, replacing ErrorMessage, setting Errored and returning false.
        /// The residential check applies when either State or Country is present and then needs
        /// both; the postal check allows a country without a state.
        /// </summary>
        public bool ChangeEmpImmedValidate(ISession session, ChangeEmployeeView changeEmployee, ChangeEmployeeStatusUpdateView statusUpdate)
        {
            // The eight accepted Australian state codes; "OTH" is accepted separately as the state
            // value for addresses outside Australia.
            var stateList = new[] { "ACT", "NSW", "NT", "QLD", "SA", "VIC", "WA", "TAS" };
            // State is upper-cased and Country lower-cased, so the tests below ignore case: "nsw"
            // with "Australia" becomes "NSW" and "australia" and passes.
            var empState = changeEmployee.State?.ToUpper();
            var empCountry = changeEmployee.Country?.ToLower();

            if (changeEmployee.State != null || changeEmployee.Country != null)
            {
                if(string.IsNullOrWhiteSpace(empCountry))
                {
                    statusUpdate.ErrorMessage = StateCountryValidateErrMsg.CountryBlankMsg;
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return false;
                }

                if (string.IsNullOrWhiteSpace(empState))
                {
                    statusUpdate.ErrorMessage = StateCountryValidateErrMsg.StateBlankMsg;
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return false;
                }

                // The country table is checked before the state rules, so an unknown country is
                // reported even when the state is also wrong.
                var countryNameIsValid = IsCountryValid(empCountry);
                if (countryNameIsValid <= 0)
                {
                    statusUpdate.ErrorMessage = StateCountryValidateErrMsg.CountryInvalidMsg;
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return false;
                }

                // Worked cases: NSW with australia passes; NSW with new zealand fails with
                // CountryMustBeAus; OTH with new zealand passes; OTH with australia fails with
                // CountryCannotBeAus; XYZ fails with StateInvalid whatever the country.
                var isValidAuState = Array.Exists(stateList, element => element == empState);
                if (!isValidAuState && empState != "OTH")
                {
                    statusUpdate.ErrorMessage = StateCountryValidateErrMsg.StateInvalidMsg;
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return false;
                }
                if (isValidAuState && empCountry != "australia")
                {
                    statusUpdate.ErrorMessage = StateCountryValidateErrMsg.CountryMustBeAusMsg;
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return false;
                }

                if (empState == "OTH" && empCountry == "australia")
                {
                    statusUpdate.ErrorMessage = StateCountryValidateErrMsg.CountryCannotBeAusMsg;
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return false;
                }
            }

            if (changeEmployee.PostalState != null || changeEmployee.PostalCountry != null)
            {
                var empPostalState = changeEmployee.PostalState?.ToUpper();
                var empPostalCountry = changeEmployee.PostalCountry?.ToLower();

                // A postal state without a postal country fails with the must-be-Australia
                // message.
                if (!string.IsNullOrWhiteSpace(empPostalState) && string.IsNullOrWhiteSpace(empPostalCountry))
                {
                    statusUpdate.ErrorMessage = StateCountryValidateErrMsg.PostalCountryMustBeAusMsg;
                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                    return false;
                }

                // The postal country is checked against the table only when present, so a postal
                // country given on its own passes if it exists.
                if (!string.IsNullOrWhiteSpace(empPostalCountry))
                {
                    var postalCountryNameIsValid = IsCountryValid(empPostalCountry);
                    if (postalCountryNameIsValid <= 0)
                    {
                        statusUpdate.ErrorMessage = StateCountryValidateErrMsg.PostalCountryInvalidMsg;
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return false;
                    }
                }

                if (!string.IsNullOrWhiteSpace(empPostalState))
                {
                    var isValidPostalAuState = Array.Exists(stateList, element => element == empPostalState);
                    if (!isValidPostalAuState && empPostalState != "OTH")
                    {
                        statusUpdate.ErrorMessage = StateCountryValidateErrMsg.PostalStateInvalidMsg;
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return false;
                    }

                    // With an Australian postal state the postal country must be "australia"; the
                    // postal pair then follows the same rules as the residential pair.
                    if (isValidPostalAuState && empPostalCountry != "australia")
                    {
                        statusUpdate.ErrorMessage = StateCountryValidateErrMsg.PostalCountryMustBeAusMsg;
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return false;
                    }

                    if (empPostalState == "OTH" && empPostalCountry == "australia")
                    {
                        statusUpdate.ErrorMessage = StateCountryValidateErrMsg.PostalCountryCannotBeAusMsg;
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Errored.ToString();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the number of country rows whose lower-cased name equals the lower-cased input,
        /// so 0 means unknown and any positive count means valid. Names are compared whole, with no
        /// trimming, and countryName must not be null because ToLower is called on it.
        /// </summary>
        public int IsCountryValid(string countryName)
        {
            return _session.CreateSQLQuery("select 1 as Cnt from dbo._rtblCountry where LOWER(cCountryName) = :countryName")
                           .AddScalar("Cnt", NHibernate.NHibernateUtil.Int32)
                           .SetParameter("countryName", countryName.ToLower()).List().Count;
        }


        /// <summary>
        /// Both list methods below pass the main session to Helper and return its result unchanged.
        /// </summary>
        public IEnumerable<UserDefinedFieldView> GetUserDefinedFieldList()
        {
            return Helper.GetUserDefinedFields(_session);
        }

        public IEnumerable<PayFrequencyView> GetPayFrequencyList()
        {
            return Helper.GetPayFrequencies(_session);
        }
    }
}
