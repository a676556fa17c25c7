using System;

namespace WebApiViewModels.SbrViewModels
{
    public class PayEvnt0002EmpEtpView
    {
        public virtual int idPayEvntEmpEtp { get; set; }
        public virtual int PayEvntEmpID { get; set; }
        public virtual string EtpCode { get; set; }
        public virtual Nullable<DateTime> PayeeEtpPaymentDate { get; set; }
        public virtual Nullable<double> PayeeTerminationPaymentTaxFreeComponent { get; set; }
        public virtual Nullable<double> PayeeTerminationPaymentTaxableComponent { get; set; }
        public virtual Nullable<double> PayeeTotalEtpPaygwAmount { get; set; }
    }
}
