/*
 * Describes one transaction import as plain properties. The payload sits in the Data string and
 * ImportFormat is an int code. The three optional dates use DateTime?, so they stay null when
 * unset, while CreateDate defaults to DateTime.MinValue.
 */
using System;

namespace WebApiViewModels.PayrollViewModels
{
    public class TransImportView
    {
        public virtual int idTransImport { get; set; }
        public virtual string Description { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual string ImportSource { get; set; }
        public virtual string PayrollLinkToken { get; set; }
        public virtual DateTime? EffectiveDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual DateTime? LastImportDate { get; set; }
        public virtual string Data { get; set; }
        public virtual int ImportFormat { get; set; }
    }
}
