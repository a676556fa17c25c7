using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using WebApiViewModels.ViewModels;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Imports the employee and leave-application XML files picked up from ZalsaZo SFTP. The
    /// session is opened in the constructor, so Dispose must be called.
    /// </summary>
    public class XmlImportController : IDisposable
    {
        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public XmlImportManager XmlImportManager;
        public readonly ISession Session;

        /// <summary>
        /// importSource marks where the imported rows come from (see Constants).
        /// </summary>
        public XmlImportController(ValbedorDbContext valbedorDbContext, int importSource)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            XmlImportManager = new XmlImportManager(Session, Session, ValbedorDbContext, importSource);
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
            XmlImportManager = null;
        }

        public string GetXmlImportType(string fileName)
        {
            return XmlImportManager.GetXmlImportType(fileName);
        }

        public IList<ChangeEmployeeStatusUpdateView> ImportEmployeeFile(string fileName)
        {
            return XmlImportManager.ImportEmployeeFile(fileName);
        }

        public IList<LeaveApplicationStatusUpdateView> ImportLeaveApplicationFile(string fileName)
        {
            return XmlImportManager.ImportLeaveApplicationFile(fileName);
        }
    }
}
