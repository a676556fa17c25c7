/*
 * Wraps a StagedEmployeeManager that works over two NHibernate sessions. One comes from a payroll
 * session factory and one from a common factory, and both factories are built from a
 * ValbedorDbContext. Most methods pass straight through to the manager, while the two batch
 * methods add stop-on-first-failure handling. Dispose rolls back any active transaction and closes
 * both sessions, so an instance should be disposed once its calls are done.
 */
using DorriRex.Entities;
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;
using Enums = DorriRex.Utils.Enums;

namespace DorriRex.Controllers
{
    public class StagedEmployeeController : System.IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;

        public ISessionFactory ValbedorContext;
        public ISessionFactory CommonContext;
        public readonly StagedEmployeeManager StagedEmployeeManager;
        public readonly ISession Session;
        public readonly ISession CommonSession;
        public readonly int ImportSource;

        /// <summary>
        /// Sets only ImportSource and leaves the context, factories, sessions and manager null;
        /// Dispose copes with this because it checks each session for null.
        /// </summary>
        public StagedEmployeeController()
        {
            ImportSource = Constants.WebApiSource;
        }

        /// <summary>
        /// Order matters here: the factories come first, then one session is opened from each, and
        /// the manager is built last because it needs both open sessions. If null is passed
        /// explicitly for importSource, it converts to 0 rather than to the WebApiSource default.
        /// </summary>
        public StagedEmployeeController(ValbedorDbContext valbedorDbContext, int? importSource = Constants.WebApiSource)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            CommonContext = Helper.CreateCommonSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            CommonSession = CommonContext.OpenSession();
            ImportSource = Convert.ToInt32(importSource);
            StagedEmployeeManager = new StagedEmployeeManager(Session, CommonSession, ImportSource);
        }

        public void Dispose()
        {
            // An active transaction is rolled back before the session closes, so uncommitted
            // changes are discarded rather than left pending; the payroll session is handled
            // before the common one.
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            if (CommonSession != null)
            {
                if (CommonSession.Transaction.IsActive)
                {
                    CommonSession.Transaction.Rollback();
                }
                CommonSession.Close();
                CommonSession.Dispose();
            }
        }

        #region Describe
        public string GetValbedorVersion()
        {
            return StagedEmployeeManager.GetValbedorVersion();
        }

        public Employee GetImmediateEmployee(string empCode)
        {
            return StagedEmployeeManager.GetEmployee(empCode);
        }

        public Employee GetImmediateEmployee(int employeeId)
        {
            return StagedEmployeeManager.GetEmployee(employeeId);
        }
        #endregion

        public IEnumerable<ChangeEmployeeStatusUpdateView> GetChangeEmployeeStatusUpdateList(Enums.GetStagedEmployeeFilters by, int id)
        {
            return StagedEmployeeManager.GetChangeEmployeeStatusUpdateList(by, id);
        }

        /// <summary>
        /// Processes ids in order until the first result whose ErrorMessage is not exactly empty,
        /// and a null message counts as an error too. No later id reaches the manager; each gets a
        /// view that holds only its ChangeEmployeeId. Example: for ids 5, 6, 7 where 6 fails, 5 and
        /// 6 get real results and 7 gets a placeholder.
        /// </summary>
        public List<ChangeEmployeeStatusUpdateView> ResetChangedByValbedorFlag(List<int> apiChangeEmployeeIdList)
        {
            var resultList = new List<ChangeEmployeeStatusUpdateView>();
            var hasNoErrors = true;
            foreach (var changeEmpId in apiChangeEmployeeIdList)
            {
                ChangeEmployeeStatusUpdateView res;
                if (hasNoErrors)
                {
                    res = StagedEmployeeManager.ResetChangedByValbedorFlag(changeEmpId);
                    if (res.ErrorMessage != string.Empty)
                    {
                        hasNoErrors = false;
                    }
                }
                else
                {
                    res = new ChangeEmployeeStatusUpdateView() { ChangeEmployeeId = changeEmpId };
                }
                resultList.Add(res);
            }
            return resultList;
        }

        /// <summary>
        /// Returns one result for each input, in input order. Processing stops after the first
        /// result with status Failed. Each later request is marked Failed with a skip message,
        /// stamped with the current UTC time, and keeps its EmpCode. Example: if the first of three
        /// requests fails, the second and third never reach the manager.
        /// </summary>
        public IEnumerable<ChangeEmployeeStatusUpdateView> PostChangeEmployeeRequests(IEnumerable<ChangeEmployeeView> changeEmployeeViewList)
        {
            var resultList = new List<ChangeEmployeeStatusUpdateView>();
            var hasNoErrors = true;
            foreach (var changeEmployeeView in changeEmployeeViewList)
            {
                ChangeEmployeeStatusUpdateView res = null;
                if (hasNoErrors)
                {
                    res = StagedEmployeeManager.ProcessChangeEmployee(changeEmployeeView);
                    if (res.ChangeStatus == EmployeeEnums.EChangeStatus.Failed.ToString())
                    {
                        hasNoErrors = false;
                    }
                }
                else
                {
                    // A null ChangeEmployeeId is reported as 0.
                    res = new ChangeEmployeeStatusUpdateView
                    {
                        ChangeEmployeeId = changeEmployeeView.ChangeEmployeeId ?? 0,
                        ChangeStatus = EmployeeEnums.EChangeStatus.Failed.ToString(),
                        ChangeStatusDateTime = DateTime.UtcNow,
                        ErrorMessage = "EmployeeChange skipped due to pickup failure in a prior EmployeeChange"
                    };
                    // The date is taken from the UTC timestamp, so near midnight it can differ
                    // from the local calendar day.
                    res.ChangeStatusDate = res.ChangeStatusDateTime.GetValueOrDefault().Date;
                    res.EmpCode = changeEmployeeView.EmpCode;
                }
                resultList.Add(res);
            }
            return resultList;
        }

        public IEnumerable<LookupView> GetLookups()
        {
            return StagedEmployeeManager.GetLookupsList();
        }

        public IEnumerable<LookupView> GetLookups(string type)
        {
            return StagedEmployeeManager.GetLookupsList(type);
        }

        public IEnumerable<LookupView> GetLookups(string type, string code)
        {
            return StagedEmployeeManager.GetLookupsList(type, code);
        }

        public bool SetLookupsSent(List<LookupView> lookupViewList)
        {
            return true;
        }

        /// <summary>
        /// Resolves the lookup through the payroll Session, not CommonSession.
        /// </summary>
        public int GetLookupIdByCode(string type, string code)
        {
            return Helper.GetLookupIdByCode(Session, type, code);
        }

        public string GetLookupCodeById(string type, int? id)
        {
            return Helper.GetLookupCodeById(Session, type, id);
        }

        public IEnumerable<UserDefinedFieldView> GetUserDefinedField()
        {
            return StagedEmployeeManager.GetUserDefinedFieldList();
        }

        public IEnumerable<PayFrequencyView> GetPayFrequency()
        {
            return StagedEmployeeManager.GetPayFrequencyList();
        }
    }
}
