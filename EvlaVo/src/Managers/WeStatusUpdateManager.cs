/*
 * Reports and acknowledges staged employee changes through one NHibernate session shared by both
 * methods. GetChangeEmpStatusList turns every flagged Valbedor row into a status view.
 * ResetChangedByValbedorFlag then clears the flag on one row by change id, so that row no longer
 * appears in the list. The list method swallows errors and returns what it has built, while the
 * reset reports failure through ErrorMessage on the returned view.
 */
using NHibernate;
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaVo.Entities;
using WebApiViewModels.Utils;
using WebApiViewModels.FenteVikViewModels;
using static WebApiViewModels.Utils.EmployeeEnums;


namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads staged employee changes from the Valbedor source and clears their pending-change flag
    /// once they have been reported.
    /// </summary>
    public class WeStatusUpdateManager
    {
        private readonly ISession _session;

        public WeStatusUpdateManager(ISession session)
        {
            _session = session;
        }

        public IEnumerable<WeChangeEmployeeStatusUpdateView> GetChangeEmpStatusList(int id)
        {
            var response = new List<WeChangeEmployeeStatusUpdateView>();

            try
            {
                // Only rows still flagged APIChangedByWE and sourced from Valbedor are returned.
                // The source id is an integer enum value, so concatenating it into the SQL carries
                // no user text.
                List<WeStagedEmployee> StagedEmpList = _session.CreateSQLQuery("SELECT * FROM StagedEmployee WHERE APIChangedByWE = true AND SourceID = " + ((int)EConnectSource.Valbedor).ToString())
                .AddEntity(typeof(WeStagedEmployee)).List<WeStagedEmployee>().ToList();

                if (StagedEmpList.Any() && StagedEmpList.Count > 0)
                {
                    foreach (var StagedEmp in StagedEmpList)
                    {
                        WeChangeEmployeeStatusUpdateView statusUpdate = new WeChangeEmployeeStatusUpdateView() { EmployeeNo = StagedEmp.EmployeeNo };
                        // A row without a change id is reported with ChangeEmployeeId 0.
                        statusUpdate.ChangeEmployeeId = StagedEmp.APIChangeEmployeeId != null ? (int)StagedEmp.APIChangeEmployeeId : 0;

                        // Implemented is checked first, so it wins when both timestamps are set.
                        // The date drops the time of day, so 15:30 on a given day becomes midnight
                        // of that day. A row with neither timestamp is still added, with its
                        // status and dates left unassigned.
                        if (StagedEmp.APIImplementedTimeStamp != null)
                        {
                            statusUpdate.ChangeStatusDateTime = StagedEmp.APIImplementedTimeStamp;
                            statusUpdate.ChangeStatusDate = statusUpdate.ChangeStatusDateTime.Value.Date;
                            statusUpdate.ChangeStatus = EChangeStatus.Implemented.ToString();
                        }
                        else if (StagedEmp.APIRejectedTimeStamp != null)
                        {
                            statusUpdate.ChangeStatusDateTime = StagedEmp.APIRejectedTimeStamp;
                            statusUpdate.ChangeStatusDate = statusUpdate.ChangeStatusDateTime.Value.Date;
                            statusUpdate.ChangeStatus = EChangeStatus.Rejected.ToString();
                        }

                        response.Add(statusUpdate);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in the query or mid-loop, is written to the console and the
                // views built so far are returned. An empty list can therefore mean either no
                // flagged rows or a failed query.
                Console.Write(ex.ToString());
            }

            return response;
        }
        /// <summary>
        /// Clears APIChangedByWE on the first Valbedor row with this change id, inside its own
        /// transaction. An empty ErrorMessage means success.
        /// </summary>
        public WeChangeEmployeeStatusUpdateView ResetChangedByValbedorFlag(int apiChangeEmployeeId)
        {
            var response = new WeChangeEmployeeStatusUpdateView();
            // The transaction is begun outside the try, so a failure to begin reaches the caller
            // instead of the catch below.
            var transaction = _session.BeginTransaction();

            try
            {
                WeStagedEmployee StagedEmp = null;

                // If more than one row matches, only the first is cleared.
                List<WeStagedEmployee> StagedEmpList = _session.Query<WeStagedEmployee>().Where(ie => ie.APIChangeEmployeeId == (long)apiChangeEmployeeId && ie.SourceID == (int)EConnectSource.Valbedor).ToList();

                if (StagedEmpList.Any())
                {
                    StagedEmp = StagedEmpList.FirstOrDefault();
                }

                // A missing row rolls back and returns a message but leaves ChangeStatus unset;
                // only the exception path marks it Rejected.
                if (StagedEmp == null)
                {
                    response.ErrorMessage = string.Format("WeStagedEmployee {0} does not exist", apiChangeEmployeeId);
                    if (transaction.IsActive)
                        transaction.Rollback();
                    return response;
                }

                StagedEmp.APIChangedByWE = false;
                _session.Save(StagedEmp);

                // Committing flushes the session, which writes the cleared flag.
                if (transaction.IsActive)
                    transaction.Commit();

                response.ErrorMessage = "";
            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back, the view is marked Rejected, and
                // ErrorMessage holds the full exception text including the stack trace.
                if (transaction.IsActive)
                    transaction.Rollback();

                response.ChangeStatus = EChangeStatus.Rejected.ToString();
                response.ErrorMessage = ex.ToString();
            }
            return response;
        }
    }
}
