/*
 * Allowance line that belongs to a payee record by the value of PayEvntEmpID; it has the same
 * shape as PayEvnt0002EmpAllowanceItem, with a type, a second type text and a nullable amount.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0003EmpAllowanceItem
    {
        public PayEvnt0003EmpAllowanceItem() { }

        public virtual int idPayEvntEmpAllowanceItem { get; set; }
        
        public virtual int PayEvntEmpID { get; set; }
        
        public virtual string AllowanceType { get; set; }
        
        public virtual string OtherAllowanceType { get; set; }
        
        public virtual Nullable<double> PayeeAllowanceAmount { get; set; }

    }
}
