/*
 * Reads deduction items of a pay-event employee from EmpPayEvntEmpDeductionItem with parameterised
 * native SQL, mapping rows onto PayEvnt0002EmpDeductionItemView. One method fetches a single item
 * by its Id, the other every item belonging to one pay-event employee.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;

using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0002EmpDeductionItemManager
    {
        private readonly ISession _session;


        public WePayEvnt0002EmpDeductionItemManager(ISession session) { _session = session; }



        public PayEvnt0002EmpDeductionItemView GetWePayEvntEmpDeductionItemDetails(int idPayEvntEmpDeductionItem)
        {
            // Id and EmpPayEvntEmpID are aliased to the view's property names so AddEntity can map
            // them; DeductionType and PayeeDeductionAmount keep their names.
            string sql = @"SELECT Id as idPayEvntEmpDeductionItem, EmpPayEvntEmpID as PayEvntEmpID, DeductionType, PayeeDeductionAmount from EmpPayEvntEmpDeductionItem WHERE Id = :pIdPayEvntEmpDeductionItem";            
            IList<PayEvnt0002EmpDeductionItemView> wePayEvntEmpDeductionItemList = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpDeductionItemView))
                 .SetParameter<int>("pIdPayEvntEmpDeductionItem", idPayEvntEmpDeductionItem)
                 .List<PayEvnt0002EmpDeductionItemView>();
            // No matching row gives null; otherwise the first returned row is used.
            if (!wePayEvntEmpDeductionItemList.Any())
            {
                return null;
            }

            return wePayEvntEmpDeductionItemList.First();

        }

        /// <summary>
        /// Filters on EmpPayEvntEmpID with no ORDER BY, so row order is whatever the database
        /// returns.
        /// </summary>
        public List<PayEvnt0002EmpDeductionItemView> GetWePayEvnt0002EmpDeductionItemList(int idPayEvntEmp)
        {
            string sql = @"SELECT Id as idPayEvntEmpDeductionItem, EmpPayEvntEmpID as PayEvntEmpID, DeductionType, PayeeDeductionAmount from EmpPayEvntEmpDeductionItem WHERE EmpPayEvntEmpID = :pIdPayEvntEmp";
            IList<PayEvnt0002EmpDeductionItemView> wePayEvntEmpDeductionItemList = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpDeductionItemView))
                 .SetParameter<int>("pIdPayEvntEmp", idPayEvntEmp)
                 .List<PayEvnt0002EmpDeductionItemView>();

            // An employee without deduction items yields an empty list rather than null.
            return wePayEvntEmpDeductionItemList.ToList();

        }

    }
}
