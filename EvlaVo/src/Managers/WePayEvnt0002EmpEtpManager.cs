/*
 * Reads ETP records of a pay-event employee from EmpPayEvntEmpEtp with parameterised native SQL,
 * mapping code, payment date, tax-free and taxable components and withheld amount onto
 * PayEvnt0002EmpEtpView. One method looks up a single record by Id, the other lists all records of
 * one pay-event employee.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;

using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0002EmpEtpManager
    {
        private readonly ISession _session;


        public WePayEvnt0002EmpEtpManager(ISession session) { _session = session; }



        public PayEvnt0002EmpEtpView GetWePayEvntEmpEtpDetails(int idPayEvntEmpEtp)
        {
            // Id and EmpPayEvntEmpID are aliased to the view's property names so AddEntity can map
            // every column.
            string sql = @"SELECT Id as idPayEvntEmpEtp, EmpPayEvntEmpID as PayEvntEmpID, EtpCode, PayeeEtpPaymentDate, PayeeTerminationPaymentTaxFreeComponent,    PayeeTerminationPaymentTaxableComponent, PayeeTotalEtpPaygwAmount from EmpPayEvntEmpEtp WHERE Id = :pIdPayEvntEmpEtp";            
            IList<PayEvnt0002EmpEtpView> wePayEvntEmpEtpList = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpEtpView))
                 .SetParameter<int>("pIdPayEvntEmpEtp", idPayEvntEmpEtp)
                 .List<PayEvnt0002EmpEtpView>();
            // An unknown Id gives null; otherwise the first returned row is used.
            if (!wePayEvntEmpEtpList.Any())
            {
                return null;
            }

            return wePayEvntEmpEtpList.First();

        }

        /// <summary>
        /// Filters on the owning EmpPayEvntEmpID with no ORDER BY, so row order is left to the
        /// database.
        /// </summary>
        public List<PayEvnt0002EmpEtpView> GetWePayEvnt0002EmpEtpList(int idPayEvntEmp)
        {
            string sql = @"SELECT Id as idPayEvntEmpEtp, EmpPayEvntEmpID as PayEvntEmpID, EtpCode, PayeeEtpPaymentDate, PayeeTerminationPaymentTaxFreeComponent,    PayeeTerminationPaymentTaxableComponent, PayeeTotalEtpPaygwAmount from EmpPayEvntEmpEtp WHERE EmpPayEvntEmpID = :pIdPayEvntEmp";
            IList<PayEvnt0002EmpEtpView> wePayEvntEmpEtpList = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpEtpView))
                 .SetParameter<int>("pIdPayEvntEmp", idPayEvntEmp)
                 .List<PayEvnt0002EmpEtpView>();

            // An employee with no ETP records yields an empty list, not null.
            return wePayEvntEmpEtpList.ToList();

        }

    }
}
