using System;

namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0003EmpDeductionItemView
    {
        public virtual int idPayEvntEmpDeductionItem { get; set; }
        public virtual int PayEvntEmpID { get; set; }
        public virtual string DeductionType { get; set; }
        public virtual Nullable<double> PayeeDeductionAmount { get; set; }
    }
}
