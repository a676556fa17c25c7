/*
 * Termination payment entry tied to a payee record by PayEvntEmpID, matching PayEvnt0002EmpEtp
 * field for field: a code, a nullable payment date and nullable tax-free, taxable and withheld
 * amounts.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0003EmpEtp
    {
        public PayEvnt0003EmpEtp() { }

        public virtual int idPayEvntEmpEtp { get; set; }
        
        public virtual int PayEvntEmpID { get; set; }
        
        public virtual string EtpCode { get; set; }
        
        public virtual Nullable<System.DateTime> PayeeEtpPaymentDate { get; set; }
        
        public virtual Nullable<double> PayeeTerminationPaymentTaxFreeComponent { get; set; }
        
        public virtual Nullable<double> PayeeTerminationPaymentTaxableComponent { get; set; }
        
        public virtual Nullable<double> PayeeTotalEtpPaygwAmount { get; set; }

    }
}
