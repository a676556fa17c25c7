/*
 * Reads deduction items of a pay event employee from EmpPayEvntEmpDeductionItem with raw SQL
 * mapped onto PayEvnt0003EmpDeductionItemView, either one item by its id or every item under one
 * parent pay event employee id.
 */
using NHibernate;
using System.Linq;
using System.Collections.Generic;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0003EmpDeductionItemManager
    {
	    private readonly ISession _session;

        public WePayEvnt0003EmpDeductionItemManager(ISession session)
        {
            _session = session;
        }

        public PayEvnt0003EmpDeductionItemView GetWePayEvntEmpDeductionItemDetails(int idPayEvntEmpDeductionItem)
        {
            // Aliasing Id and EmpPayEvntEmpID to the view's property names is what lets AddEntity
            // fill each returned row.
            var queryString = "SELECT Id as idPayEvntEmpDeductionItem, EmpPayEvntEmpID as PayEvntEmpID, DeductionType, PayeeDeductionAmount from EmpPayEvntEmpDeductionItem WHERE Id = :pIdPayEvntEmpDeductionItem";
            var payEvntEmpDeductionItem = _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpDeductionItemView)).SetParameter("pIdPayEvntEmpDeductionItem", idPayEvntEmpDeductionItem).List<PayEvnt0003EmpDeductionItemView>();

            // An unknown id yields null instead of throwing.
            if (!payEvntEmpDeductionItem.Any())
            {
                return null;
            }

            return payEvntEmpDeductionItem.First();

        }

        public List<PayEvnt0003EmpDeductionItemView> GetWePayEvnt0003EmpDeductionItemList(int idPayEvntEmp)
        {
            var queryString = "SELECT Id as idPayEvntEmpDeductionItem, EmpPayEvntEmpID as PayEvntEmpID, DeductionType, PayeeDeductionAmount from EmpPayEvntEmpDeductionItem WHERE EmpPayEvntEmpID = :pIdPayEvntEmp";
            // When no deduction rows belong to the parent id, the result is an empty list.
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpDeductionItemView)).SetParameter("pIdPayEvntEmp", idPayEvntEmp).List<PayEvnt0003EmpDeductionItemView>().ToList();
        }

    }//end WePayEvnt0003EmpDeductionItemManager
}
