/*
 * One termination payment entry for a payee record, keyed back by PayEvntEmpID, holding a code, a
 * payment date that may be null, and separate tax-free, taxable and withheld amounts as nullable
 * doubles.
 */
using System;

namespace DorriRex.Entities
{
    class PayEvnt0002EmpEtp
    {
        public PayEvnt0002EmpEtp() { }

        public virtual int idPayEvntEmpEtp { get; set; }
        
        public virtual int PayEvntEmpID { get; set; }
        
        public virtual string EtpCode { get; set; }
        
        public virtual Nullable<System.DateTime> PayeeEtpPaymentDate { get; set; }
        
        public virtual Nullable<double> PayeeTerminationPaymentTaxFreeComponent { get; set; }
        
        public virtual Nullable<double> PayeeTerminationPaymentTaxableComponent { get; set; }
        
        public virtual Nullable<double> PayeeTotalEtpPaygwAmount { get; set; }

    }
}
