/*
 * Deduction line tied to a payee record by PayEvntEmpID, shaped like PayEvnt0002EmpDeductionItem:
 * a text type and a nullable amount.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0003EmpDeductionItem
    {
        public PayEvnt0003EmpDeductionItem() { }

        public virtual int idPayEvntEmpDeductionItem { get; set; }
        
        public virtual int PayEvntEmpID { get; set; }
        
        public virtual string DeductionType { get; set; }
        
        public virtual Nullable<double> PayeeDeductionAmount { get; set; }

    }
}
