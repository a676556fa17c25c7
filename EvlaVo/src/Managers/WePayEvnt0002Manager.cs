/*
 * Loads the header record of one pay event from EmpPayEvnt by its Id with parameterised native
 * SQL. It maps payer, submission, totals, declaration and registered-agent columns onto
 * PayEvnt0002View.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;

using EvlaVo.Entities;
using WebApiViewModels.ViewModels;
using WebApiViewModels.FenteVikViewModels;
using EvlaVo.Utils;
using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0002Manager
    {
        /// <summary>
        /// Injected session; every query runs on it and this class does not close it.
        /// </summary>
        private readonly ISession _session;
        

        public WePayEvnt0002Manager(ISession session) { _session = session; }


       
        public PayEvnt0002View GetWePayEvntDetails(int idPayEvnt)
        {
            // Id is aliased to idPayEvnt to match the view property used by AddEntity; every other
            // column keeps its table name.
            string sql = @"SELECT Id as idPayEvnt, IsUpdateEvent, BmsId, PayerAbn, PayerWpn, PayerBranchCode, PayerOrganisationName, PayerContactName, PayerEmailAddress, PayerBusinessHoursPhoneNumber, PayerAddressLine1, PayerAddressLine2, PayerSuburbOrTown, PayerStateOrTerritory, PayerPostcode, PayerCountryCode, PayUpdateDate, PayeeRecordCount, RunDateTimeStamp, SubmissionId, FullFileReplacementIndicator, PayerTotalPaygwAmount, PayerTotalGrossPayments, PayerTotalATOGrossPayments, RpPayerDeclarerIdentifier, RpPayerDeclarationDate, RpPayerDeclarationAcceptanceIndicator, IntRegisteredAgentAbn, IntRegisteredAgentNumber, IntRegisteredAgentContactName, IntRegisteredAgentEmailAddress, IntRegisteredAgentBusinessHoursPhoneNumber, IntRegisteredAgentDeclarerIdentifier, IntRegisteredAgentDeclarationDate, IntRegisteredAgentDeclarationAcceptanceIndicator, ErrorMessage, PPE, PayFrequency, NetPay, ReceiptId from EmpPayEvnt WHERE Id = :pIdPayEvnt";            
            IList<PayEvnt0002View> wePayEvntList = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002View))
                 .SetParameter<int>("pIdPayEvnt", idPayEvnt)
                 .List<PayEvnt0002View>();
            // An unknown Id gives null; otherwise the first returned row is used.
            if (!wePayEvntList.Any())
            {
                return null;
            }

            return wePayEvntList.First();

        }


    }
}
