/*
 * Picks the primary-key column for each mapped entity from its type name, and makes every id
 * database-generated as an identity. Names ending in "View", except AuditView, take a listed
 * column or "id" plus the name without "View". Every other name, AuditView included, goes through
 * the switch: a listed column or "id" plus the full name.
 */
using System;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;

namespace DorriRex.Mappings
{
  public class IdNameConvention : IIdConvention
  {
    public void Apply(IIdentityInstance instance)
    {
      // Every branch below overwrites this value before Column is called.
      string idColumnName = "unknown";
      // AuditView is kept out of this branch so the switch can give it idWebApi, not the derived
      // "idAudit".
      if (instance.EntityType.Name.EndsWith("View") && !String.Equals(instance.EntityType.Name, "AuditView")) {
        if (String.Equals(instance.EntityType.Name, "EmployeeBasicView")) {
          idColumnName = "idEmployee";
        } else if (String.Equals(instance.EntityType.Name, "PayAdvicePDFIdsView")) {
          idColumnName = "idAttachment";
        } else if (String.Equals(instance.EntityType.Name, "PaymentSummaryIdsView")) {
          idColumnName = "idPaymentSummaryPDF";
        } else if (String.Equals(instance.EntityType.Name, "PaymentSummaryDataView")) {
          idColumnName = "idPSEmployee";
        } else if (String.Equals(instance.EntityType.Name, "EmployeeLeaveBalanceChangesSinceView")) {
          idColumnName = "idEmployeeLeave";
        } else if (String.Equals(instance.EntityType.Name, "EmployeeLeaveBalanceSummaryChangedSinceView")) {
          idColumnName = "idEmployeeLeaveBalanceSummaryChangedSince";
        } else if (String.Equals(instance.EntityType.Name, "PayPeriodDetailView")) {
          idColumnName = "idPeriodDetail";
        } else if (String.Equals(instance.EntityType.Name, "PayAdvicePDFDetailView")) {
          idColumnName = "idAttachment";
        } else if (String.Equals(instance.EntityType.Name, "PayAdviceDetailView")) {
          idColumnName = "idPayAdviceSummary";
        } else if (String.Equals(instance.EntityType.Name, "EmployeeCodesForFrequencyView")) {
          idColumnName = "idEmployeeCodesForFrequency";
        } else if (String.Equals(instance.EntityType.Name, "AnnualisedSalImportHeader")) {
          idColumnName = "idAnnualisedSalImportHeader";
        } else {
          // Drops the four-character "View" suffix, so EmployeeView gives "idEmployee".
          idColumnName = "id" + instance.EntityType.Name.Substring(0, instance.EntityType.Name.Length - 4);
        }
      } else {
        switch (instance.EntityType.Name)
        {
            case "ImmediateEmployee":
                idColumnName = "idEmployee";
                break;

            case "StagedEmployeeAddRates":
                idColumnName = "idStagedEmployeeAddRate";
                break;

            case "AuditView":
                idColumnName = "idWebApi";
                break;

            case "LeaveApplication":
                idColumnName = "idFinaliseLeaveApplication";
                break;

            case "LeaveReason":
                idColumnName = "idLeaveReason";
                break;

            case "SbrDocumentLink":
                idColumnName = "iSbrHeaderId";
                break;

            case "SbrHeader2":
                idColumnName = "idSbrHeader";
                break;

            default:
                // Default for plain entities, so a type named Employee gives "idEmployee".
                idColumnName = "id" + instance.EntityType.Name;
                break;
        }
      }
      // Runs for every entity, so all ids, derived or listed, are identity columns.
      instance.Column(idColumnName);
      instance.GeneratedBy.Identity();
    }
  }
}
