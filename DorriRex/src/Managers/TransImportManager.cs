/*
 * Manages transaction import records: reading and deleting rows of _iptblTransImport, and turning
 * an incoming MifDataView request into a saved TransImport entity. ProcessTransImportRequest fills
 * the entity through ProcessTransImport and saves it inside a transaction on the common session
 * only when no error was recorded. It returns a status view telling the caller whether the request
 * succeeded, the new record's ID and any error text. The payroll session is used only to read the
 * payroll link token.
 */
using DorriRex.Entities;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;

namespace DorriRex.Managers
{
    public class TransImportManager
    {
        private readonly ISession _session;
        private readonly ISession _commonSession;

        public TransImportManager(ISession session, ISession commonSession)
        {
            _session = session;
            _commonSession = commonSession;
        }

        /// <summary>
        /// Leaves the common session null, so GetTransImport, DeleteTransImport and
        /// ProcessTransImportRequest need an instance built with the two-session constructor.
        /// </summary>
        public TransImportManager(ISession session)
        {
            _session = session;
            _commonSession = null;
        }

        public TransImportView GetTransImport(int idTransImport)
        {
            // Columns come back as untyped object arrays, so the casts below rely on this exact
            // SELECT order.
            IList queryResult = _commonSession.CreateSQLQuery(
                                $"SELECT " +
                                $"cDescription, cImportSource, dEffectiveDate, dEndDate, nData, iImportFormat " +
                                $"FROM _iptblTransImport " +
                                $"WHERE idTransImport = :Id;").SetParameter("Id", idTransImport)
            .List();

            TransImportView transImportView = new TransImportView();
            if (queryResult.Count > 0)
            {
                transImportView.Description = (string)((object[])queryResult[0])[0];
                transImportView.ImportSource = (string)((object[])queryResult[0])[1];
                // These non-nullable casts mean a NULL in dEffectiveDate, dEndDate or
                // iImportFormat makes the method throw rather than return a partial view.
                transImportView.EffectiveDate = (DateTime)((object[])queryResult[0])[2];
                transImportView.EndDate = (DateTime)((object[])queryResult[0])[3];
                transImportView.Data = (string)((object[])queryResult[0])[4];
                transImportView.ImportFormat = (int)((object[])queryResult[0])[5];
                return transImportView;
            }
            return null;
        }

        public bool DeleteTransImport(int idTransImport)
        {
            int rows = _commonSession.CreateSQLQuery($"DELETE _iptblTransImport " +
                                $"WHERE idTransImport = :Id;").SetParameter("Id", idTransImport)
            .ExecuteUpdate();

            // True when at least one row was removed, false when no row had that ID.
            return (rows > 0);
        }
        public void ProcessTransImport(ISession session, MifDataView transImportRequest, TransImport transImport, MifDataStatusUpdateView status)
        {

            // Cleared first because the caller decides success purely from ErrorMessage being
            // empty after this call.
            status.ErrorMessage = string.Empty;

            transImport.Description = transImportRequest.Description;
            transImport.CreateDate = DateTime.Now;
            // Source and format come from fixed ValbedorTransImportParam values, not from the
            // request.
            transImport.ImportSource = ValbedorTransImportParam.ImportSource;
            transImport.PayrollLinkToken = Helper.GetPayrollLinkToken(_session);
            transImport.EffectiveDate = transImportRequest.EffectiveDate;
            transImport.EndDate = transImportRequest.EndDate;
            transImport.Data = transImportRequest.Data;
            transImport.ImportFormat = ValbedorTransImportParam.ImportFormat;

            // The entity is still filled when Data is missing; only the recorded error keeps the
            // caller from saving it.
            if (string.IsNullOrEmpty(transImportRequest.Data))
            {
                status.AddError("MifData data is required");
            }
        }
        public MifDataStatusUpdateView ProcessTransImportRequest(MifDataView transImportRequest)
        {
            // Starts as Invalid, so any path that does not reach the success branch reports
            // Invalid.
            var statusUpdate = new MifDataStatusUpdateView
            {
                MifDataId = transImportRequest.MifDataId,
                ChangeStatus = EmployeeEnums.EChangeStatus.Invalid.ToString(),
                ChangeStatusDateTime = DateTime.UtcNow
            };
            ITransaction transaction = null;

            {
                // ChangeStatusDate is the date part of the UTC time set above.
                statusUpdate.ChangeStatusDate = statusUpdate.ChangeStatusDateTime.GetValueOrDefault().Date;
                transaction = _commonSession.BeginTransaction();
                try
                {
                    bool Result = false;

                    //process the new request
                    var transImport = new Entities.TransImport();
                    ProcessTransImport(_session, transImportRequest,
                        transImport, statusUpdate);

                    if (string.IsNullOrEmpty(statusUpdate.ErrorMessage))
                    {
                        statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Success.ToString();
                        Result = true;
                    }

                    if (Result)
                    {
                        _commonSession.Save(transImport);
                        // Read after Save, which sets the entity's identifier, and before the
                        // commit.
                        statusUpdate.TransImportId = transImport.idTransImport;
                        if (transaction.IsActive) transaction.Commit();
                    }
                    else
                    {
                        if (transaction.IsActive)
                        {
                            transaction.Rollback();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (transaction.IsActive)
                    {
                        transaction.Rollback();
                    }

                    statusUpdate.ChangeStatus = EmployeeEnums.EChangeStatus.Invalid.ToString();
                    // The full exception text, stack trace included, becomes the error message.
                    statusUpdate.ErrorMessage = ex.ToString();
                }

                // Long messages are cut to their first 500 characters, so a 1200-character
                // exception text keeps characters 0 to 499.
                if (!string.IsNullOrEmpty(statusUpdate.ErrorMessage) &&
                    statusUpdate.ErrorMessage.Length > 500)
                {
                    statusUpdate.ErrorMessage = statusUpdate.ErrorMessage.Substring(0, 500);
                }

                return statusUpdate;

            }
        }

    }
}
