/*
 * One deduction line for a payee record, found by its PayEvntEmpID number, with a text type and an
 * amount that may be null.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0002EmpDeductionItem
    {
        public PayEvnt0002EmpDeductionItem() { }

        public virtual int idPayEvntEmpDeductionItem { get; set; }
        
        public virtual int PayEvntEmpID { get; set; }
        
        public virtual string DeductionType { get; set; }
        
        public virtual Nullable<double> PayeeDeductionAmount { get; set; }

    }
}
