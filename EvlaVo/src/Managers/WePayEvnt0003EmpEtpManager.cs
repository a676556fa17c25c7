/*
 * Reads employment termination payment rows of a pay event employee from EmpPayEvntEmpEtp with raw
 * SQL mapped onto PayEvnt0003EmpEtpView. A single row can be fetched by its id, or every row for
 * one parent pay event employee id.
 */
using NHibernate;
using System.Linq;
using System.Collections.Generic;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0003EmpEtpManager
    {
        private readonly ISession _session;
        
        public WePayEvnt0003EmpEtpManager(ISession session)
        {
            _session = session;
        }

        public PayEvnt0003EmpEtpView GetWePayEvntEmpEtpDetails(int idPayEvntEmpEtp)
        {
            // The aliases on Id and EmpPayEvntEmpID match the view's property names, which
            // AddEntity needs in order to map the columns.
            var queryString = "SELECT Id as idPayEvntEmpEtp, EmpPayEvntEmpID as PayEvntEmpID, EtpCode, PayeeEtpPaymentDate, PayeeTerminationPaymentTaxFreeComponent, " +
                              "   PayeeTerminationPaymentTaxableComponent, PayeeTotalEtpPaygwAmount from EmpPayEvntEmpEtp WHERE Id = :pIdPayEvntEmpEtp";
            var payEvntEmpEtp = _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpEtpView)).SetParameter("pIdPayEvntEmpEtp", idPayEvntEmpEtp).List<PayEvnt0003EmpEtpView>();

            // Returns null when no row has this id, leaving callers to handle the missing case.
            if (!payEvntEmpEtp.Any())
            {
                return null;
            }

            return payEvntEmpEtp.First();
        }

        public List<PayEvnt0003EmpEtpView> GetWePayEvnt0003EmpEtpList(int idPayEvntEmp)
        {
            var queryString = "SELECT Id as idPayEvntEmpEtp, EmpPayEvntEmpID as PayEvntEmpID, EtpCode, PayeeEtpPaymentDate, PayeeTerminationPaymentTaxFreeComponent, " +
                              "   PayeeTerminationPaymentTaxableComponent, PayeeTotalEtpPaygwAmount from EmpPayEvntEmpEtp WHERE EmpPayEvntEmpID = :pIdPayEvntEmp";
            // When the parent id has no rows, the list comes back empty; ToList copies the
            // NHibernate result into a List.
            return _session.CreateSQLQuery(queryString).AddEntity(typeof(PayEvnt0003EmpEtpView)).SetParameter("pIdPayEvntEmp", idPayEvntEmp).List<PayEvnt0003EmpEtpView>().ToList();
        }

    }//end WePayEvnt0003EmpEtpManager
}
