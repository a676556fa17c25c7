using NHibernate;
using System.Collections.Generic;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    /// <summary>
    /// Reads the salary sacrifice rows of one income stream from Stp2PayEvntEmpSalaryScrifice, aliasing
    /// Id to the view's id.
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
            return WePayEvntHelper.GetRowsByColumn<PayEvnt0004EmpSalarySacrificeView>(_session, "idPayEvnt0004EmpSalarySacrifice", "Stp2PayEvntEmpSalaryScrifice", "Stp2PayEvntEmpIncomeStreamID", idStp2PayEvntEmpIncomeStream);
        }
    }
}
