/*
 * Plain data shapes for change history. AuditLogChangeView holds one field's before and after text
 * with who changed it and when. AuditLogLastChangesView gathers these per employee as direct
 * changes, a detail group, and one AuditLogSubObjectChangesView per related record in each of six
 * collections, told apart by EntityId. AuditView is a flat row naming a table, record and field
 * with its old and new values.
 */
using System;
using System.Collections.Generic;

namespace WebApiViewModels.PayrollViewModels
{
    public class AuditLogChangeView
    {
        public string ChangedBy { get; set; }

        public string Field { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public DateTime ChangedAt { get; set; }
    }

    public class AuditLogDetailChangesView
    {
        /// <summary>
        /// None of these classes creates its lists by default, so Changes and each collection stay
        /// null until assigned, and readers must check for null before looping.
        /// </summary>
        public List<AuditLogChangeView> Changes { get; set; }
    }

    public class AuditLogLastChangesView
    {
        public string EmployeeId { get; set; }
        public List<AuditLogChangeView> Changes { get; set; }
        public AuditLogDetailChangesView EmployeeDetail { get; set; }

        public List<AuditLogSubObjectChangesView> EmployeeBanks { get; set; }

        public List<AuditLogSubObjectChangesView> EmployeeLeaves { get; set; }

        public List<AuditLogSubObjectChangesView> EmployeeSuperConts { get; set; }

        public List<AuditLogSubObjectChangesView> EmployeeEmails { get; set; }

        public List<AuditLogSubObjectChangesView> EmployeeAddDeds { get; set; }

        public List<AuditLogSubObjectChangesView> EmployeeAddRates { get; set; }
    }

    public class AuditLogSubObjectChangesView
    {
        public string EntityId { get; set; }

        public List<AuditLogChangeView> Changes { get; set; }
    }

    public class AuditView
    {
        public virtual string TableName { get; set; }
        public virtual string TableID { get; set; }
        public virtual int idWebApi { get; set; }
        public virtual string FieldName { get; set; }
        public virtual string OldValue { get; set; }
        public virtual string NewValue { get; set; }
        public virtual DateTime? UpdateDate { get; set; }
    }
}
