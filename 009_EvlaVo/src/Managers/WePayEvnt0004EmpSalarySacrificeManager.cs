using NHibernate;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the salary sacrifice rows of one income stream from Stp2PayEvntEmpSalaryScrifice, aliasing Id to the view's id.
    /// </summary>
    public class WePayEvnt0004EmpSalarySacrificeManager
    {
        private readonly ISession _session;

        public WePayEvnt0004EmpSalarySacrificeManager(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns the rows in ascending Id order, or an empty list.
        /// </summary>
        public List<PayEvnt0004EmpSalarySacrificeView> GetWePayEvnt0004EmpSalarySacrificeList(int idStp2PayEvntEmpIncomeStream)
        {
            var queryString = "SELECT Id as idPayEvnt0004EmpSalarySacrifice, * from Stp2PayEvntEmpSalaryScrifice WHERE Stp2PayEvntEmpIncomeStreamID = :pIdStp2PayEvntEmpIncomeStream order by Id";
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0004EmpSalarySacrificeView)).SetParameter("pIdStp2PayEvntEmpIncomeStream", idStp2PayEvntEmpIncomeStream).List<PayEvnt0004EmpSalarySacrificeView>().ToList();
        }
    }
}
