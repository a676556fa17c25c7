/*
 * Reads and updates employee rows of a pay event through WePayEvnt0003EmpManager. It can fetch a
 * single row by id or by event and position, fetch the list for an event, or save a message
 * against one row. WePayEvnt0003Controller uses the list to drive its per-employee payloads.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using WeHelper = EvlaVo.Utils.WeHelper;
using EvlaVo.Managers;
using WebApiViewModels.SbrViewModels; 

namespace EvlaVo.Controllers
{
    /// <summary>
    /// Implements IDisposable; Dispose rolls back an active transaction, then closes the session
    /// and the factory.
    /// </summary>
    public class WePayEvnt0003EmpController : IDisposable
    {
        public readonly FenteVikDbContext FenteVikDbContext;
        public ISessionFactory FenteVikContext;
        public WePayEvnt0003EmpManager WePayEvnt0003EmpManager;
        public readonly ISession Session;

        /// <summary>
        /// Leaves every field unset, so Dispose then only clears the manager field.
        /// </summary>
        public WePayEvnt0003EmpController()
        {

        }

        public WePayEvnt0003EmpController(FenteVikDbContext fenteVikDbContext)
        {
            this.FenteVikDbContext = fenteVikDbContext;
            FenteVikContext = WeHelper.CreateSessionFactory(this.FenteVikDbContext);
            Session = FenteVikContext.OpenSession();
            WePayEvnt0003EmpManager = new WePayEvnt0003EmpManager(Session);
        }

        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            if (FenteVikContext != null)
            {
                FenteVikContext.Close();
                FenteVikContext.Dispose();
            }
            WePayEvnt0003EmpManager = null;
        }

        public PayEvnt0003EmpView GetWePayEvntEmpDetails(int idPayEvnt)
        {
            return WePayEvnt0003EmpManager.GetWePayEvntEmpDetails(idPayEvnt);
        }
        /// <summary>
        /// Passes the event id and position to the manager unchanged.
        /// </summary>
        public PayEvnt0003EmpView GetWePayEvnt0003EmpByLocation(int idPayEvnt, int position)
        {
            return WePayEvnt0003EmpManager.GetWePayEvnt0003EmpByLocation(idPayEvnt, position);
        }

        public void SaveWePayEvntEmp0003Message(int payEvntEmpId, string message)
        {
            WePayEvnt0003EmpManager.SavePayEvntEmp0003Message(payEvntEmpId, message);
        }

        /// <summary>
        /// The order of this list sets the order of childXmls and PayEvntEmpIDs in
        /// WePayEvnt0003Controller.
        /// </summary>
        public List<PayEvnt0003EmpView> GetWePayEvnt0003EmpList(int idPayEvnt)
        {
            return WePayEvnt0003EmpManager.GetWePayEvnt0003EmpList(idPayEvnt);
        }


    }
}
