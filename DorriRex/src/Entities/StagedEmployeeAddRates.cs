/*
 * Holds one staged rate row: a code, an int ChangeType and a nullable double Rate. AddToAddRates
 * on the parent fills EmpCode and the StagedEmployee link.
 */
namespace DorriRex.Entities
{
    using System;

    public class StagedEmployeeAddRates
    {
        public virtual int idStagedEmployeeAddRate { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual string Code { get; set; }
        public virtual int ChangeType { get; set; }
        public virtual Nullable<double> Rate { get; set; }
        public virtual StagedEmployee StagedEmployee { get; set; }
    }
}
