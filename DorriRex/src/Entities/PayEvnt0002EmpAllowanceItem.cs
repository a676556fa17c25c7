/*
 * One allowance line, tied to a payee record only through the PayEvntEmpID number;
 * OtherAllowanceType sits beside AllowanceType as a second text field, and the amount may be null.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0002EmpAllowanceItem
    {
        public PayEvnt0002EmpAllowanceItem() { }

        public virtual int idPayEvntEmpAllowanceItem { get; set; }
        
        public virtual int PayEvntEmpID { get; set; }
        
        public virtual string AllowanceType { get; set; }
        
        public virtual string OtherAllowanceType { get; set; }
        
        public virtual Nullable<double> PayeeAllowanceAmount { get; set; }

    }
}
