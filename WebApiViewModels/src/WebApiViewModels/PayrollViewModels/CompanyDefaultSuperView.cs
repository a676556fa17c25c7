/*
 * Flat record pairing a payroll company's code and name with its default super fund's code, name
 * and USI; it has no validation or behaviour.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization.Formatters.Binary;

namespace WebApiViewModels.PayrollViewModels
{
    public class CompanyDefaultSuperView
    {
        public virtual int idCompanyDefaultSuper { get; set; }
        public virtual string PayrollCompanyCode { get; set; }
        public virtual string PayrollCompanyName { get; set; }
        public virtual string DefaultSuperFundCode { get; set; }
        public virtual string DefaultSuperFundName { get; set; }
        public virtual string USI { get; set; }


    }
}
