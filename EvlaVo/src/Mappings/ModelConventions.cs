/*
 * Two FluentNHibernate conventions that set the table and key column of mapped classes from their
 * class name, so entity and view types can read existing tables. TableNameConvention chooses the
 * table, and IdNameConvention chooses the key column and its generator. Both run for every mapped
 * class and compare the exact simple type name, so a renamed class falls back to the default
 * mapping. Several view types share one table, such as the four that read Employee.
 */
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;

using EvlaVo.Entities;


namespace EvlaVo.Mappings
{
    /// <summary>
    /// Picks a table for each mapped class from its simple name; types it does not match keep
    /// FluentNHibernate's default table name.
    /// </summary>
    public class TableNameConvention : IClassConvention, IClassConventionAcceptance
    {
        /// <summary>
        /// Adds no criteria, so every class is offered to Apply.
        /// </summary>
        public void Accept(IAcceptanceCriteria<IClassInspector> criteria)
        {
        }

        public void Apply(IClassInstance instance)
        {
            // Non-view classes are handled by the switch and return early; View-suffixed names go
            // to the chain below.
            if (!instance.EntityType.Name.EndsWith("View"))
            {
                // Staged types whose table differs from the stripped name are listed first,
                // because the default branch would otherwise give StagedEmployeeAllowance and
                // similar names.
                switch (instance.EntityType.Name)
                {
                    case "WeStagedEmployeeAllowance":
                        instance.Table("StagedEmpGpCertAllow");
                        break;
                    case "WeStagedEmployeeBank":
                        instance.Table("StagedEmpBank");
                        break;
                    case "WeStagedEmployeeSuper":
                        instance.Table("StagedEmpSuper");
                        break;
                    case "WeStagedEmployeeLeave":
                        instance.Table("StagedEmpLeave");
                        break;
                    case "WeStagedLeaveApplication":
                        instance.Table("StagedLeavePlan");
                        break;
                    default:
                        // Strips the two-letter We prefix, so WeStagedEmployee maps to
                        // StagedEmployee, the table WeHelper's raw SQL deletes from and counts.
                        // Names without the prefix keep the default table.
                        if (instance.EntityType.Name.StartsWith("We"))
                        {
                            instance.Table(instance.EntityType.Name.Substring(2, instance.EntityType.Name.Length - 2));
                        }
                        break;
                }
                return;
            }

            // Only the listed views get a table, and any other View-suffixed name keeps its
            // default. WeEmployeeBasicView, WeEmployeeDetailView, WeEmployeeView and TFNDView all
            // read the Employee table.
            if (instance.EntityType.Name == "WeEmployeeBankView")
            {
                instance.Table("EmpBank");
            }
            else if (instance.EntityType.Name == "WeEmployeeAllowanceView")
            {
                instance.Table("EmpGpCertAllow");
            }
            else if (instance.EntityType.Name == "WeEmployeeBasicView")
            {
                instance.Table("Employee");
            }
            else if (instance.EntityType.Name == "WeEmployeeDetailView")
            {
                instance.Table("Employee");
            }
            else if (instance.EntityType.Name == "WeEmployeeSuperView")
            {
                instance.Table("EmpSuper");
            }
            else if (instance.EntityType.Name == "WeEmployeeLeaveView")
            {
                instance.Table("EmpLeave");
            }
            else if (instance.EntityType.Name == "WeEmployeeView")
            {
                instance.Table("Employee");
            }
            else if (instance.EntityType.Name == "TFNDView")
            {
                instance.Table("Employee");
            }
            else if (instance.EntityType.Name == "PayEvnt0002View")
            {
                instance.Table("EmpPayEvnt");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpView")
            {
                instance.Table("EmpPayEvntEmp");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpEtpView")
            {
                instance.Table("EmpPayEvntEmpEtp");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpDeductionItemView")
            {
                instance.Table("EmpPayEvntEmpDeductionItem");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpAllowanceItemView")
            {
                instance.Table("EmpPayEvntAllowanceItem");
            }
            else if (instance.EntityType.Name == "PayAdvicePDFView")
            {
                instance.Table("PayslipPDF");
            }
            else if (instance.EntityType.Name == "PayEvnt0004View")
            {
                // Read by id (Session.Get), so it needs the real table and key.
                instance.Table("Stp2PayEvnt");
            }
        }
    }

    /// <summary>
    /// Sets the key column for known types and makes every key an identity column.
    /// </summary>
    public class IdNameConvention : IIdConvention
    {
        public void Apply(IIdentityInstance instance)
        {
            // Each branch only names the column; types not listed keep the default column but
            // still get the identity generator below.
            if (instance.EntityType.Name == "WeEmployeeView"
               || instance.EntityType.Name == "WeEmployeeDetailView"
               || instance.EntityType.Name == "WeEmployeeBankView"
               || instance.EntityType.Name == "WeEmployeeSuperView"
               )
            { instance.Column("Id"); }
            else if (instance.EntityType.Name == "WePayAdvicePDFView"
               )
            {
                instance.Column("Id");
            }
            else if (instance.EntityType.Name == "WeEmployee"
               || instance.EntityType.Name == "WeStagedEmployee"
               || instance.EntityType.Name == "WeStagedEmployeeAllowance"
               || instance.EntityType.Name == "WeStagedEmployeeBank"
               || instance.EntityType.Name == "WeStagedEmployeeSuper"
               || instance.EntityType.Name == "WeStagedLeaveApplication"
               || instance.EntityType.Name == "WeStagedEmployeeLeave"
               || instance.EntityType.Name == "EmpPayEvnt"
               || instance.EntityType.Name == "EmpPayEvntEmp"
               || instance.EntityType.Name == "EmpPayEvntEmpEtp"
               || instance.EntityType.Name == "EmpPayEvntEmpDeductionItem"
               || instance.EntityType.Name == "EmpPayEvntAllowanceItem"
               )
            {
                instance.Column("Id");
            }
            else if (instance.EntityType.Name == "Stp2PayEvnt"
               || instance.EntityType.Name == "Stp2PayEvntEmp"
               || instance.EntityType.Name == "Stp2PayEvntEmpEtp"
               || instance.EntityType.Name == "Stp2PayEvntEmpDeductionItem"
               || instance.EntityType.Name == "Stp2PayEvntEmpIncomeStream"
               || instance.EntityType.Name == "Stp2PayEvntEmpLumpSumPayment"
               || instance.EntityType.Name == "Stp2PayEvntEmpPaidLeave"
               || instance.EntityType.Name == "Stp2PayEvntEmpRFB"
               || instance.EntityType.Name == "Stp2PayEvntEmpSalaryScrifice"
               || instance.EntityType.Name == "Stp2PayEvntEmpSuperEntitlementYTD"
               || instance.EntityType.Name == "Stp2PayEvntAllowanceItem"
           )
            {
                instance.Column("Id");
            }
            else if (instance.EntityType.Name == "TFNAddressDetails"
              )
            {
                instance.Column("Id");
            }
            else if (instance.EntityType.Name == "PayEvnt0002View")
            {
                // These views use idName key columns, the same pattern that IsId accepts as a key
                // member in the Sbr and Payroll view namespaces.
                instance.Column("idPayEvnt");
            }
            else if (instance.EntityType.Name == "PayEvnt0004View")
            {
                instance.Column("Id");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpView")
            {
                instance.Column("idPayEvntEmp");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpEtpView")
            {
                instance.Column("idPayEvntEmpEtp");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpDeductionItemView")
            {
                instance.Column("idPayEvntEmpDeductionItem");
            }
            else if (instance.EntityType.Name == "PayEvnt0002EmpAllowanceItemView")
            {
                instance.Column("idPayEvntEmpAllowanceItem");
            }
            else if (instance.EntityType.Name == "EmployeeLeaveView"
                || instance.EntityType.Name == "EmployeeLeaveForecastView"
                || instance.EntityType.Name == "EmployeeLeaveUnprocessedtView"
               )
            {
                // Three leave views share the idEmployeeLeave key column.
                instance.Column("idEmployeeLeave");
            }
            else if (instance.EntityType.Name == "PayAdvicePDFView")
            {
                instance.Column("idPayAdvicePDF");
            }
            else if (instance.EntityType.Name == "WeEmpLslEntitledDateView")
            {
                instance.Column("Id");
            }

            // Runs for every type, matched or not, so each key is a database identity that
            // NHibernate reads back after insert.
            instance.GeneratedBy.Identity();
        }
    }
}
