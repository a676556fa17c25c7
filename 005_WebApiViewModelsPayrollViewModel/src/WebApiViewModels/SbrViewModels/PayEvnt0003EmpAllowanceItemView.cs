using System;

namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0003EmpAllowanceItemView
    {
        public virtual int idPayEvntEmpAllowanceItem { get; set; }
        public virtual int PayEvntEmpID { get; set; }
        public virtual string AllowanceType { get; set; }
        public virtual string OtherAllowanceType { get; set; }
        public virtual Nullable<double> PayeeAllowanceAmount { get; set; }
    }
}
