/*
 * Returns a student loan view for an employee code. The context constructor builds the payroll
 * session factory over a ValbedorDbContext, opens one NHibernate session from it and hands that
 * session to NzStudentLoanManager. The parameterless constructor leaves the session and manager
 * null, so GetNzStudentLoan only works on instances built with a context. Dispose also sets the
 * manager to null, so any later lookup throws NullReferenceException.
 */
using DorriRex.Managers;
using NHibernate;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.LanneLia;

namespace DorriRex.Controllers
{
    public class NzStudentLoanController
    {
        #region Classes Fields, PropertiesConstructors, Destructors

        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public NzStudentLoanManager NzStudentLoanManager;
        public readonly ISession Session;

        public NzStudentLoanController()
        {
        }

        public NzStudentLoanController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Utils.Helper.CreatePayrollSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            NzStudentLoanManager = new NzStudentLoanManager(Session);
        }
        /// <summary>
        /// Dispose the Session
        /// </summary>
        public void Dispose()
        {
            if (Session != null)
            {
                // Rolling back first discards work left uncommitted in the session before it is
                // closed.
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }

            NzStudentLoanManager = null;
        }
        #endregion Classes Fields, PropertiesConstructors, Destructors

        /// <summary>
        /// Get NzStudentLoan from employee component type by employee code
        /// </summary>
        /// <param name="empCode">Employee Number</param>
        /// <returns>NzStudentLoanView</returns>
        public NzStudentLoanView GetNzStudentLoan(string empCode)
        {
            return NzStudentLoanManager.GetNzStudentLoanMgr(empCode);
        }
    }
}
