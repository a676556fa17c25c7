/*
 * One import record: a description, a source, a token, creation, effective, end and last-import
 * dates that may each be null, a free Data string, and an int ImportFormat that reads 0 until set.
 */
using System;

namespace DorriRex.Entities
{
    public class TransImport
    {
        //Database fields
        public virtual int idTransImport { get; set; }
        public virtual string Description { get; set; }
        public virtual DateTime? CreateDate { get; set; }
        public virtual string ImportSource { get; set; }
        public virtual string PayrollLinkToken { get; set; }
        public virtual DateTime? EffectiveDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual DateTime? LastImportDate { get; set; }
        public virtual string Data { get; set; }
        public virtual int ImportFormat { get; set; }
    }
}
