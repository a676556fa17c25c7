/*
 * Runs annualised salary import requests through AnnualisedSalaryManager on an NHibernate session
 * opened in the constructor. The requests are processed in order, and the first "PickUpFailed"
 * result stops processing. Every later request is then reported as skipped rather than run.
 * Dispose rolls back any open transaction and closes the session.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebUtils.Utils;

namespace DorriRex.Controllers;


public class AnnualisedSalaryController
{
    private readonly ValbedorDbContext _valbedorDbContext;
    private readonly ISessionFactory _valbedorContext;
    private readonly ISession _session;
    private AnnualisedSalaryManager _annualisedSalaryManager;

    public AnnualisedSalaryController(ValbedorDbContext valbedorDbContext)
    {
        _valbedorDbContext = valbedorDbContext;
        // Builds a payroll session factory from the context and opens one session, which the
        // manager uses for every call.
        _valbedorContext = Helper.CreatePayrollSession(_valbedorDbContext);
        _session = _valbedorContext.OpenSession();

        _annualisedSalaryManager = new AnnualisedSalaryManager(_session);
    }

    public IEnumerable<WebApiViewModels.ViewModels.AnnualisedSalImportHeaderStatusUpdateView> PostAnnualisedSalaryRequests(IEnumerable<WebApiViewModels.ViewModels.AnnualisedSalImportHeaderView> annualisedSalImportHeaderViews)
    {

        var statusUpdates = new List<WebApiViewModels.ViewModels.AnnualisedSalImportHeaderStatusUpdateView>();
        bool continueRequest = true;
        // Returns exactly one status per input, in input order; an empty input gives an empty
        // list. The request that fails keeps its own status from the manager, and only the
        // requests after it are synthesised.
        foreach (var annualisedSalImportHeaderView in annualisedSalImportHeaderViews)
        {
            WebApiViewModels.ViewModels.AnnualisedSalImportHeaderStatusUpdateView statusUpdate;
            if (continueRequest)
            {
                statusUpdate = _annualisedSalaryManager.ProcessAnnualisedSalary(annualisedSalImportHeaderView);
                if (statusUpdate.ChangeStatus == "PickUpFailed")
                {
                    continueRequest = false;
                }
            }
            else
            {
                statusUpdate = new WebApiViewModels.ViewModels.AnnualisedSalImportHeaderStatusUpdateView
                {
                    AnnualisedSalImportHeaderId = annualisedSalImportHeaderView.AnnualisedSalImportHeaderId,
                    ChangeStatus = "PickUpFailed",
                    ChangeStatusDateTime = DateTime.UtcNow,
                    ErrorMessage = "AnnualisedSalary skipped due to pickup failure in a prior AnnualisedSalary",
                    
                };
                
                // Drops the time part, so a skip at 14:35 UTC is stored as midnight of that UTC
                // date.
                statusUpdate.ChangeStatusDateTime = statusUpdate.ChangeStatusDateTime.Value.Date;
            }
            statusUpdates.Add(statusUpdate);
        }
        return statusUpdates;        
    }

    public int GetMaxAPIAnnualisedSalImportHeaderID()
    {
        return _annualisedSalaryManager.GetMaxAPIAnnualisedSalImportHeaderID();
    }

    /// <summary>
    /// This is a plain method, not IDisposable, so it must be called explicitly. Once the manager
    /// is cleared, later calls throw NullReferenceException.
    /// </summary>
    public void Dispose()
    {
        if (_session != null)
        {
            if (_session.Transaction.IsActive)
            {
                _session.Transaction.Rollback();
            }
            _session.Close();
            _session.Dispose();
        }

        _annualisedSalaryManager = null;
    }
 }
