using NHibernate;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.ViewModels;

namespace DorriRex.Utils
{
    public class EmployeeMaintenance
    {
        /// <summary>
        /// Gets employee payroll records that appear in the audit table between the two dates
        /// </summary>
        /// <param name="session">The payroll connection NHibernate session </param>
        /// <param name="fromDate">Start date</param>
        /// <param name="toDate">End date</param>
        public static ChangeEmployeeView GetEmployeeChanges(ISession session, DateTime fromDate, DateTime toDate)
        {
            ChangeEmployeeView result = null;
            // The first matching view is returned, or null when no changed employees are found, so
            // callers must handle a null view.
            var emps = session.CreateSQLQuery(
                "select  E.cEmpCode 'EmpCode'," +
        "\t\tE.cSurname 'Surname'," +
        "\t\tE.cFirstName 'FirstName'," +
        "\t\tT.cTitle 'Title'," +
        "\t\tG.cGender 'Gender'," +
        "\t\tMS.cMaritalStatus 'MaritalStatus'," +
        "\t\tE.dDateOfBirth 'DateOfBirth'," +
        "\t\tE.dHiredDate 'HiredDate'," +
        "\t\tcase E.iAboriginalTorresStrait" +
        "\t\t\twhen 0 then 'Unknown'" +
        "\t\t\twhen 1 then 'Both'" +
        "\t\t\twhen 2 then 'Neither'" +
        "\t\t\twhen 3 then 'Declined'" +
        "\t\t\twhen 4 then 'Aboriginal'" +
        "\t\twhen 5 then 'Islander'" +
        "\t\tend 'AboriginalTorresStrait'," +
        "\t\tE.cAddress1 'Street'," +
        "\t\tE.cAddress2 'SuburbCity'," +
        "\t\tPHS.cStateDescription 'State'," +
        "\t\tE.cPostCode 'Postcode'," +
        "\t\tPHC.cCountryName 'Country'," +
        "\t\tE.cPostalAdd1 'PostalStreet'," +
        "\t\tE.cPostalAdd2 'PostalSuburbCity'," +
        "\t\tPOS.cStateDescription 'PostalState'," +
        "\t\tE.cPostalPostalCode 'PostalPostcode'," +
        "\t\tPOC.cCountryName 'PostalCountry'," +
        "\t\tE.cTelephone1 'Telephone1'," +
        "\t\tE.cTelephone2 'Telephone2'," +
        "\t\tEA.cEmail 'DefaultEmail'," +
        "\t\tPG.cCode 'PayrollCompany'," +
        "\t\tPF.cCode 'PayFrequency'," +
        "\t\tL.cLocation 'Location'," +
        "\t\tPP.cPayPoint 'PayPoint'," +
        "\t\tPM.cPayMethod 'PaymentMethod'," +
        "\t\tWC.cCode 'WorkersCompCode'" +
"    from _iptblEmployee E" +
"    left Join _iptblTitle T ON E.iTitleID = T.idTitle" +
"    left Join _iptblGender G ON E.iGenderID = G.idGender" +
"    left Join _iptblMaritalStatus MS ON E.iMaritalStatusID = MS.idMaritalStatus" +
"    left join _iptblPayerGroups PG on E.iPayerGroupID = PG.idPayer" +
"    left Join _btblState PHS ON E.iStateID = PHS.idState" +
"    left Join _btblState POS ON E.iPostalStateID = POS.idState" +
"    left Join _rtblCountry PHC ON E.iCountryID = PHC.idCountry" +
"    left Join _rtblCountry POC ON E.iPostalCountryID = POC.idCountry" +
"    left join _iptblLocations L ON E.iLocationID = L.idLocation" +
"    left join _iptblEmploymentTypes ET ON E.iEmploymentTypeID = ET.idEmploymentType" +
"    left join _iptblPayPoints PP ON E.iPayPointID = PP.idPayPoint" +
"    left join _iptblEmployeeEmail EA ON E.idEmployee = EA.iEmployeeID and E.iDefaultEmail = EA.idEmail" +
"    left join _iptblCostAccounts CA ON CA.idCostAccount = E.iDefaultCostAccount" +
"    left join _iptblTerminationReason TR on TR.idTerminationReason = E.iTerminationReasonID" +
"    left join _iptblPayFrequencies PF ON E.iPayFrequencyID = PF.idPayFrequency" +
"    left join _iptblContractHours CH on CH.idContractHours = E.iContractHoursID " +
"    left join _iptblPayMethod PM ON PM.idPayMethod = E.iPayMethodID" +
"    left join _iptblWorkmansComp WC on WC.idWorkmansComp = E.iWorkmansCompID where idEmployee in (select distinct cast(cTableID as integer) id" +
                                "                        from _etblAudit A" +
                                "                        join _iptblEmployee E" +
                                "                          on E.idEmployee = A.cTableID" +
                                "                         and A.cTableName = '_iptblEmployee'" +
                                "                         and A.dUpdateDate between :pFromDate and :pToDate);")
            .SetParameter("pFromDate", fromDate)
            .SetParameter("pToDate", toDate)
            .SetResultTransformer(new AliasToBeanResultTransformer(typeof(ChangeEmployeeView)))
            .List();
            result = emps.Cast<ChangeEmployeeView>().FirstOrDefault();
            // Null here only when the query found no rows.
            return result;
        }
    }
}
