/*
 * Reads allowance items of a pay event employee from EmpPayEvntEmpAllowanceItem with raw SQL
 * mapped onto PayEvnt0003EmpAllowanceItemView. One method fetches a single item by its own id, the
 * other fetches all items for one parent pay event employee id.
 */
using NHibernate;
using System.Linq;
using System.Collections.Generic;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0003EmpAllowanceItemManager
    {

        private readonly ISession _session;

        public WePayEvnt0003EmpAllowanceItemManager(ISession session)
        {
            _session = session;
        }

        public PayEvnt0003EmpAllowanceItemView GetWePayEvntEmpAllowanceItemDetails(int idPayEvntEmpAllowanceItem)
        {
            // The aliases rename Id and EmpPayEvntEmpID to the view's property names so that
            // AddEntity can map each row.
            var queryString = "SELECT Id as idPayEvntEmpAllowanceItem, EmpPayEvntEmpID as PayEvntEmpID, AllowanceType, OtherAllowanceType, " +
                              "PayeeAllowanceAmount from EmpPayEvntEmpAllowanceItem WHERE Id = :pIdPayEvntEmpAllowanceItem";
            var payEvntEmpAllowanceItem = _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpAllowanceItemView)).SetParameter("pIdPayEvntEmpAllowanceItem", idPayEvntEmpAllowanceItem).List<PayEvnt0003EmpAllowanceItemView>();

            // An id with no matching row gives null rather than an exception.
            if (!payEvntEmpAllowanceItem.Any())
            {
                return null;
            }

            return payEvntEmpAllowanceItem.First();
        }

        public List<PayEvnt0003EmpAllowanceItemView> GetWePayEvnt0003EmpAllowanceItemList(int idPayEvntEmp)
        {
            var queryString = "SELECT Id as idPayEvntEmpAllowanceItem, EmpPayEvntEmpID as PayEvntEmpID, AllowanceType, OtherAllowanceType, " +
                              "PayeeAllowanceAmount from EmpPayEvntEmpAllowanceItem WHERE EmpPayEvntEmpID = :pIdPayEvntEmp";
            // Gives an empty list when the parent id has no items; ToList copies the NHibernate
            // result into a List.
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpAllowanceItemView)).SetParameter("pIdPayEvntEmp", idPayEvntEmp).List<PayEvnt0003EmpAllowanceItemView>().ToList();
        }
    }//end WePayEvnt0003EmpAllowanceItemManager
}
