/*
 * Reads payee rows of a pay event from EmpPayEvntEmp through native SQL mapped onto
 * PayEvnt0002EmpView. The two list-style queries share one long column list that aliases the key
 * columns to the view's names and supplies a constant PeriodID of 0. GetWePayEvnt0002EmpByLocation
 * instead picks one payee by its ordinal place within the pay event, counted in Id order. Each
 * argument is bound as a named parameter, except the position, which is range-checked and then
 * written into the SQL text as an integer.
 */
using NHibernate;
using System.Collections.Generic;
using System.Linq;

using WebApiViewModels.SbrViewModels;

namespace EvlaVo.Managers
{
    public class WePayEvnt0002EmpManager
    {
        private readonly ISession _session;


        public WePayEvnt0002EmpManager(ISession session) { _session = session; }



        public PayEvnt0002EmpView GetWePayEvntEmpDetails(int idPayEvntEmp)
        {
            // The argument is bound to EmpPayEvntID, the pay event, not to the payee Id. Because
            // ORDER BY 1 sorts on the Id column, First returns the lowest-Id payee of that pay
            // event.
            string sql = @"SELECT Id as idPayEvntEmp, EmpPayEvntID as PayEvntID, EmployeeID, 0 as PeriodID, PayeeTFN, ContractorABN, PayeePayrollID, PayeeFamilyName, PayeeFirstName, PayeeOtherName, PayeeDayofBirth, PayeeMonthofBirth, PayeeYearofBirth, PayeeAddressLine1, PayeeAddressLine2, PayeeSuburbOrTown, PayeeStateOrTerritory, PayeePostcode, PayeeCountryCode, PayeeEmailAddress, PayeePhoneNumber, PayeeCommencementDate, PayeeCessationDate, PeriodStartDate, PeriodEndDate, FinalEventIndicator, InbPayeeGrossPayments, InbPayeeCdepPaymentAmount, InbPayeeTotalInbPaygwAmount, InbPayeeExemptForeignIncomeAmount, PayeeVoluntaryAgreementGrossPayment, PayeeTotalVoluntaryAgreementPaygwAmount, PsiPayeeLabourHireGrossPayment, PsiPayeeTotalLabourHirePaygwAmount, PayeeOtherSpecifiedGrossPayments, PayeeTotalOtherSpecifiedPaymentsPaygwAmount, PayeeJpdaForeignEmploymentIncomeGrossAmount, PayeeJpdaForeignEmploymentIncomeForeignTaxPaid, PayeeTotalFeiJpdaPaygwAmount, PayeeWorkingHolidayMakerGrossPayment, PayeeWorkingHolidayMakerPaygwAmount, PayeeGrossPaymentsForeignEmployment, PayeeForeignEmploymentIncomeForeignTaxPaid, PayeeTotalFeiPaygwAmount, PayeeLumpSumPaymentAType, PayeeLumpSumPaymentA, PayeeLumpSumPaymentB, PayeeLumpSumPaymentD, PayeeLumpSumPaymentE, SuperGuaranteeAmount, OteAmount, ReportableEmployerSuperContribution, PayeeRfbTaxableAmount, PayeeRfbExemptAmount, TfndPayeeEmploymentTypeCode, TfndPayeeResidencyStatus, TfndPayeeTaxFreeThresholdClaimed, PayeeHelpIndicator, PayeeTradeSupportLoanIndicator, PayeeStudentLoanIndicator, PayeeSeniorAustralianTaxOffsetClaimed, PayeeTaxOffsetVariationAmount, PayeeDeclarerIdentifier, PayeeDeclarationDate, PayeeDeclarationAcceptanceIndicator, ErrorMessage from EmpPayEvntEmp WHERE EmpPayEvntID = :pIdPayEvnt order by 1";            
            IList<PayEvnt0002EmpView> payEvntEmps = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpView))
                 .SetParameter<int>("pIdPayEvnt", idPayEvntEmp)
                 .List<PayEvnt0002EmpView>();
            // A pay event with no payee rows gives null.
            if (!payEvntEmps.Any())
            {
                return null;
            }

            return payEvntEmps.First();

        }

        public List<PayEvnt0002EmpView> GetWePayEvnt0002EmpList(int idPayEvnt)
        {
            // ORDER BY 1 names the first selected column, Id, so payees come back in ascending Id
            // order.
            string sql = @"SELECT Id as idPayEvntEmp, EmpPayEvntID as PayEvntID, EmployeeID, 0 as PeriodID, PayeeTFN, ContractorABN, PayeePayrollID, PayeeFamilyName, PayeeFirstName, PayeeOtherName, PayeeDayofBirth, PayeeMonthofBirth, PayeeYearofBirth, PayeeAddressLine1, PayeeAddressLine2, PayeeSuburbOrTown, PayeeStateOrTerritory, PayeePostcode, PayeeCountryCode, PayeeEmailAddress, PayeePhoneNumber, PayeeCommencementDate, PayeeCessationDate, PeriodStartDate, PeriodEndDate, FinalEventIndicator, InbPayeeGrossPayments, InbPayeeCdepPaymentAmount, InbPayeeTotalInbPaygwAmount, InbPayeeExemptForeignIncomeAmount, PayeeVoluntaryAgreementGrossPayment, PayeeTotalVoluntaryAgreementPaygwAmount, PsiPayeeLabourHireGrossPayment, PsiPayeeTotalLabourHirePaygwAmount, PayeeOtherSpecifiedGrossPayments, PayeeTotalOtherSpecifiedPaymentsPaygwAmount, PayeeJpdaForeignEmploymentIncomeGrossAmount, PayeeJpdaForeignEmploymentIncomeForeignTaxPaid, PayeeTotalFeiJpdaPaygwAmount, PayeeWorkingHolidayMakerGrossPayment, PayeeWorkingHolidayMakerPaygwAmount, PayeeGrossPaymentsForeignEmployment, PayeeForeignEmploymentIncomeForeignTaxPaid, PayeeTotalFeiPaygwAmount, PayeeLumpSumPaymentAType, PayeeLumpSumPaymentA, PayeeLumpSumPaymentB, PayeeLumpSumPaymentD, PayeeLumpSumPaymentE, SuperGuaranteeAmount, OteAmount, ReportableEmployerSuperContribution, PayeeRfbTaxableAmount, PayeeRfbExemptAmount, TfndPayeeEmploymentTypeCode, TfndPayeeResidencyStatus, TfndPayeeTaxFreeThresholdClaimed, PayeeHelpIndicator, PayeeTradeSupportLoanIndicator, PayeeStudentLoanIndicator, PayeeSeniorAustralianTaxOffsetClaimed, PayeeTaxOffsetVariationAmount, PayeeDeclarerIdentifier, PayeeDeclarationDate, PayeeDeclarationAcceptanceIndicator, ErrorMessage from EmpPayEvntEmp WHERE EmpPayEvntID = :pIdPayEvnt order by 1";
            IList<PayEvnt0002EmpView> payEvntEmps = _session.CreateSQLQuery(sql)
                 .AddEntity(typeof(PayEvnt0002EmpView))
                 .SetParameter<int>("pIdPayEvnt", idPayEvnt)
                 .List<PayEvnt0002EmpView>();

            // A pay event without payees yields an empty list rather than null.
            return payEvntEmps.ToList();

        }

        public PayEvnt0002EmpView GetWePayEvnt0002EmpByLocation(int idPayEvnt, int position)
        {
            // Positions are counted from 2, so position 2 means the first payee by Id. A position
            // of 1 or less is rejected before any query runs.
            if (position <= 1)
            {
                throw new System.Exception("position must be the locatino from ebms message, which starts at 2");
            }
            // The inner query keeps the first position - 1 payees by Id, and the outer query
            // reverses them and keeps one, which is the last of those. For position 4 the inner
            // query returns the three lowest Ids and the outer query picks the third. If the event
            // has fewer payees, for example two with position 4, the highest-Id payee is returned
            // instead of null. The renamed key columns plus * give the entity mapping both the
            // aliased names and all table columns.
            var sqlstring = $@"select top 1 id as idPayEvntEmp, empPayEvntID as PayEvntID, * from 
            (
                select top {position - 1} * from emppayevntemp
                where EmpPayEvntID = :piPayEvntID
                order by id
            )
            order by 1 desc";

            var payEvnt0002EmpView = _session.CreateSQLQuery(sqlstring)
                .AddEntity(typeof(PayEvnt0002EmpView))
                .SetParameter<int>("piPayEvntID", idPayEvnt)
                .List<PayEvnt0002EmpView>();
            // Null only when the pay event has no payees at all.
            if (payEvnt0002EmpView.Count == 0)
            {

                return null;
            }

            return payEvnt0002EmpView.ToList()[0];

        }

    }
}
