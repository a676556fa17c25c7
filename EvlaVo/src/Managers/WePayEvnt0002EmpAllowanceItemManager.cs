/*
 * Reads allowance items of a pay-event employee from EmpPayEvntEmpAllowanceItem with parameterised
 * native SQL and maps the rows straight onto PayEvnt0002EmpAllowanceItemView. One method fetches a
 * single item by Id, the other every item of one pay-event employee.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;

using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0002EmpAllowanceItemManager
    {
        private readonly ISession _session;


        public WePayEvnt0002EmpAllowanceItemManager(ISession session) { _session = session; }



        public PayEvnt0002EmpAllowanceItemView GetWePayEvntEmpAllowanceItemDetails(int idPayEvntEmpAllowanceItem)
        {
            // Aliases rename Id and EmpPayEvntEmpID to the view's property names so AddEntity can
            // map each column.
            string sql = @"SELECT Id as idPayEvntEmpAllowanceItem, EmpPayEvntEmpID as PayEvntEmpID, AllowanceType, OtherAllowanceType, PayeeAllowanceAmount from EmpPayEvntEmpAllowanceItem WHERE Id = :pIdPayEvntEmpAllowanceItem";            
            IList<PayEvnt0002EmpAllowanceItemView> allowanceItems = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpAllowanceItemView))
                 .SetParameter<int>("pIdPayEvntEmpAllowanceItem", idPayEvntEmpAllowanceItem)
                 .List<PayEvnt0002EmpAllowanceItemView>();
            // No match gives null; otherwise the first returned row is used.
            if (!allowanceItems.Any())
            {
                return null;
            }

            return allowanceItems.First();

        }

        /// <summary>
        /// Selects by EmpPayEvntEmpID, the owning pay-event employee, with no ORDER BY, so row
        /// order is whatever the database returns.
        /// </summary>
        public List<PayEvnt0002EmpAllowanceItemView> GetWePayEvnt0002EmpAllowanceItemList(int idPayEvntEmp)
        {
            string sql = @"SELECT Id as idPayEvntEmpAllowanceItem, EmpPayEvntEmpID as PayEvntEmpID, AllowanceType, OtherAllowanceType, PayeeAllowanceAmount from EmpPayEvntEmpAllowanceItem WHERE EmpPayEvntEmpID = :pIdPayEvntEmp";
            IList<PayEvnt0002EmpAllowanceItemView> allowanceItems = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpAllowanceItemView))
                 .SetParameter<int>("pIdPayEvntEmp", idPayEvntEmp)
                 .List<PayEvnt0002EmpAllowanceItemView>();

            // An employee with no allowance items yields an empty list, not null.
            return allowanceItems.ToList();

        }

    }
}
